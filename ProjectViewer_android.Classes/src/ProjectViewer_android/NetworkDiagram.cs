/*
 * Builds and draws a network diagram of an MPP project's tasks on an Android canvas. Fill orders
 * the tasks so each comes after its queued predecessors, wraps them in NetworkDiagramTask blocks,
 * and assigns each block a grid column and row from the outline hierarchy and predecessor links,
 * recording a Line per link. RecalculatePosition rebuilds the displayed layout from the saved
 * initial positions, closing up empty rows and pulling successors left when collapsed tasks hide
 * their predecessors. Draw sizes the shared static PSize from the zoom, computes the routes of
 * visible lines, and paints lines and then blocks that fall inside the panel. IsOverTask and the
 * expand, collapse and level methods change selection or collapse state, rerun RecalculatePosition
 * and request a redraw; most errors are caught and shown as a short toast.
 */
using Android.Graphics;
using Android.Widget;
using ValdeTra.Mpp;
using ValdeTra.Support.Collections;
using Java.Util.Concurrent.Atomic;
using ProjectViewer_android;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Environment = Android.OS.Environment;
using Task = ValdeTra.Mpp.Task;

namespace ProjectViewer_android
{
    public class NetworkDiagram : IDisposable
    {
        #region Local Classes

        /// <summary>
        /// Colour and stroke width pair for line borders; the copy constructor makes a separate
        /// object, so scaling its Width does not change the pen it was copied from.
        /// </summary>
        public class Pen : MarshalByRefObject, ValdeTra.Support.Collections.ICloneable, IDisposable
        {
            public Color Color;
            public float Width;
            public Pen(Color color, float width = 0)
            {
                Color = color;
                Width = width;
            }
            public Pen(Pen pen)
            {
                Color = pen.Color;
                Width = pen.Width;
            }

            /// <summary>
            /// Returns the same instance, so a caller of Clone shares one object with the original.
            /// </summary>
            public object Clone()
            {
                return this;
            }

            public void Dispose()
            {
                
            }
        }

        
        /// <summary>
        /// Width and height pair, used as pixels for PSize and as grid cells for sizeBlocks; both
        /// default to zero.
        /// </summary>
        public class Size : MarshalByRefObject, ValdeTra.Support.Collections.ICloneable, IDisposable
        {
            public float Width;
            public float Height;

            public Size(float width = 0, float height = 0)
            {
                Height = height;
                Width = width;
            }


            public object Clone()
            {
                return this;
            }

            public void Dispose()
            {
                
            }
        }

        /// <summary>
        /// Connector from a predecessor block (first) to a successor block (last); it is shown only
        /// while both ends are visible.
        /// </summary>
        public class Line
        {
            public NetworkDiagramTask first;
            public NetworkDiagramTask last;
            /// <summary>
            /// Six route points rebuilt by SetLineCoordinates; Point_F is a value type, so these
            /// are copies of p1 to p2 taken at the end of that call, not live references.
            /// </summary>
            public Point_F[] pts;
            /// <summary>
            /// Raw pixel anchors of the two ends, written by reference through PositionPixels and
            /// then shifted to the route's start and end.
            /// </summary>
            public float p1X, p1Y, p2X, p2Y;

            public Point_F p1;
            public Point_F p12;
            public Point_F p13;
            public Point_F p2;
            public Point_F p22;
            public Point_F p23;
            public bool Visible => first.Visible && last.Visible;

            /// <summary>
            /// Scratch points, path and array reused by Draw for the arrowhead, so no objects are
            /// allocated per frame.
            /// </summary>
            Point_F p24 = new Point_F(0, 0);
            Point_F p25 = new Point_F(0, 0);
            Path triangle = new Path();
            Point_F[] trianglePoints = new Point_F[3];
            Point_F point = new Point_F(0, 0);

            Path relRegion = new Path();
            /// <summary>
            /// Registers the new line in both tasks' lists, so each block can walk its incoming and
            /// outgoing lines; all six points start at (0,0) until SetLineCoordinates runs.
            /// </summary>
            public Line(NetworkDiagramTask first, NetworkDiagramTask last)
            {
                this.first = first;
                this.last = last;

                last.LinesFromPredecessors.Add(this);
                first.LinesToSuccessors.Add(this);

                pts = new Point_F[6];

                p1 = new Point_F();
                p12 = new Point_F();
                p13 = new Point_F();
                p2 = new Point_F();
                p22 = new Point_F();
                p23 = new Point_F();
            }

            /// <summary>
            /// Strokes the six-point route in the line colour, then marks the successor end;
            /// SetLineCoordinates must have run for this zoom first, and NormalDirection is true
            /// when the predecessor's column is left of the successor's.
            /// </summary>
            public void Draw(Canvas canvas, Paint paint, Point offset, float Zoom, bool NormalDirection)
            {
                
                try
                {
                    // Starts from a copy of the predecessor type's pen, and falls back to the
                    // noncritical pen unless both ends are critical tasks, critical milestones or
                    // critical summaries.
                    Pen borderPen = new Pen(NetworkDiagramTask.Shapes[(int)first.TaskType].ForePen);
                    if ((first.TaskType != TaskType.Critical && first.TaskType != TaskType.CriticalMilestone && first.TaskType != TaskType.CriticalSummary) ||
                        (last.TaskType != TaskType.Critical && last.TaskType != TaskType.CriticalMilestone && last.TaskType != TaskType.CriticalSummary))
                    {
                        borderPen = new Pen(NetworkDiagramTask.Shapes[(int)TaskType.Noncritical].ForePen);
                    }
                    // Width scales with the zoom percentage and never drops below 1; at Zoom 100 a
                    // width of 3 stays 3, and at Zoom 50 it becomes 1.5.
                    borderPen.Width = Math.Max(1, borderPen.Width * Zoom * 0.01f);

                    // Nothing is drawn when the successor has no predecessors, or when its last
                    // listed predecessor's successor list has no relation back to it.
                    if (last.MppTask.Predecessors.Count == 0)
                        return;

                    if(last.MppTask.Predecessors[last.MppTask.Predecessors.Count - 1].RelTask.Successors.RelationForTask(last.MppTask) == null)
                    {
                        return;
                    }
                    // Reset clears the route left from the previous frame before the new points
                    // are added.
                    relRegion.Reset();
                    // Start at the first point.
                    relRegion.MoveTo(pts[0].X, pts[0].Y);

                    // Add lines to the other points.
                    for (int i = 1; i < pts.Length; i++)
                    {
                        relRegion.LineTo(pts[i].X, pts[i].Y);
                    }

                    paint.SetStyle(Paint.Style.Stroke);
                    paint.Color = borderPen.Color;
                    canvas.DrawPath(relRegion, paint);

                    // At Zoom 100 the radius is 10 and the half width is max(2, 8) = 8, so the
                    // normal arrow has its tip at p2 and its base at (p2X - 10, p2Y ± 8).
                    float triangleRad = Math.Max(2, Zoom * 0.1f);

                    float triangleWidth = triangleRad * 0.8f;
                    float triangleHalfWidth = Math.Max(2, triangleWidth);

                    if(NormalDirection)
                    {
                        p24.X = p2X - triangleRad;
                        p24.Y = p2Y - triangleHalfWidth;

                        p25.X = p2X - triangleRad;
                        p25.Y = p2Y + triangleHalfWidth;

                        // Point_F is a struct, so this copies p2 as it is now.
                        trianglePoints[0] = p2;

                        trianglePoints[1] = p24;
                        trianglePoints[2] = p25;

                        triangle.Reset();
                        // Start at the first point.
                        triangle.MoveTo(p2X, p2Y);
                        // Add lines to the other points.
                        for (int i = 1; i < trianglePoints.Length; i++)
                        {
                            triangle.LineTo(trianglePoints[i].X, trianglePoints[i].Y);
                        }
                        // Close the figure.
                        triangle.LineTo(trianglePoints[0].X, trianglePoints[0].Y);
                        // Filling and then stroking the same path gives a solid head with a
                        // stroked edge; the paint is left in Stroke style for the next line.
                        paint.SetStyle(Paint.Style.Fill);
                        canvas.DrawPath(triangle, paint);
                        paint.SetStyle(Paint.Style.Stroke);
                        canvas.DrawPath(triangle, paint);
                    }
                    else 
                    {
                        
                        // When the successor is not to the right, the marker sits past p2 by the
                        // radius plus 2.5 zoom units, so at Zoom 100 it is at p2X + 260; all three
                        // points share that X, so the path is a vertical stroke twice the half
                        // width tall.
                        float a = p2X + triangleRad + 2.5f * Zoom;

                        p24.X = a;
                        p24.Y = p2Y - triangleHalfWidth;

                        p25.X = a;
                        p25.Y = p2Y + triangleHalfWidth;

                        point.X = a;
                        point.Y = p2Y;

                        trianglePoints[0] = point;

                        trianglePoints[1] = p24;
                        trianglePoints[2] = p25;

                        triangle.Reset();
                        // Start at the first point.
                        triangle.MoveTo(point.X, point.Y);
                        // Add lines to the other points.
                        for (int i = 1; i < trianglePoints.Length; i++)
                        {
                            triangle.LineTo(trianglePoints[i].X, trianglePoints[i].Y);
                        }

                        canvas.DrawPath(triangle, paint);
                    }

                }
                catch (Exception ex)
                {
                    // A failure is shown as a short toast, and the caller moves on to the next
                    // line.
                    Android.Widget.Toast.MakeText(Android.App.Application.Context, ex.Message, Android.Widget.ToastLength.Short).Show();
                }
            }

            /// <summary>
            /// Treats each consecutive pair of points as the edges of a rectangle and returns true
            /// at the first one that intersects the visible area; an array with fewer than two
            /// points gives false.
            /// </summary>
            public bool WithinCanvas(RectF visibleDiagram, Point_F[] linePoints)
            {
                for (int i = 0; i < linePoints.Length - 1; i++)
                {
                    if (visibleDiagram.Intersects(linePoints[i].X, linePoints[i].Y, linePoints[i + 1].X, linePoints[i + 1].Y))
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Builds an elbow route from the first block's vertical middle to the successor's
            /// middle height, with bevelled corners of size corner. Example with PSize 100x40,
            /// first block at (0,0), last block at (200,80), xOffset 15 and corner 5: the points
            /// are (50,20), (110,20), (115,25), (115,95), (120,100) and (200,100).
            /// </summary>
            public void SetLineCoordinates(float zoom, Point offset, float corner, float xOffset)
            {
                first.PositionPixels(offset, zoom, ref p1X, ref p1Y, NetworkDiagram.PSize);
                last.PositionPixels(offset, zoom, ref p2X, ref p2Y, NetworkDiagram.PSize);


                p1X += NetworkDiagram.PSize.Width;
                p1Y += NetworkDiagram.PSize.Height * 0.5f;
                p2Y += NetworkDiagram.PSize.Height * 0.5f;


                p12.X = p1X;
                p12.Y = p1Y;

                p12.X += xOffset;

                p1X += -NetworkDiagram.PSize.Width * 0.5f;



                p13.X = p12.X;
                p13.Y = p12.Y;

                p12.X += -corner;
                // ss carries the vertical direction: positive when the successor is lower,
                // negative when it is higher, and zero on the same row, where both bevels flatten
                // into the horizontal run.
                float ss = Math.Sign(p2Y - p1Y) * corner;
                p13.Y += ss;



                p22.X = p13.X;
                p22.Y = p2Y;

                p23.X = p22.X;
                p23.Y = p22.Y;

                p22.Y += -ss;


                p23.X += corner;

                p1.X = p1X;
                p1.Y = p1Y;

                p2.X = p2X;
                p2.Y = p2Y;

                // Copied into pts last, after every point is final, because the struct copies
                // would not see later changes.
                pts[0] = p1;
                pts[1] = p12;
                pts[2] = p13;
                pts[3] = p22;
                pts[4] = p23;
                pts[5] = p2;
            }

            /// <summary>
            /// Mutable float point stored by value; assigning it anywhere copies it.
            /// </summary>
            public struct Point_F
            {
                public float X;
                public float Y;

                public Point_F(float x, float y)
                {
                    X = x;
                    Y = y;
                }
            }
        }

        #endregion Local Classes

        #region Fields
        /// <summary>
        /// Set only after Fill completes its layout; until then Draw paints only the background.
        /// </summary>
        private bool filled;
        public MPPFile MFile { get; set; }
        public NetworkDiagramTask FocusedTask { get; set; }
        /// <summary>
        /// Blocks in the order Fill accepted their tasks; Fill depends on that order when it
        /// indexes Tasks with j.
        /// </summary>
        public ArrayList Tasks { get; set; } = new ArrayList();
        public Point Offset { get; set; } = new Point(0, 0);
        public bool ForPrint { get; private set; }
        /// <summary>
        /// Pixel size of one block, static and shared by every diagram; Draw sets it from the zoom
        /// through StaticSizePixels, and lines and hit tests read it.
        /// </summary>
        public static Size PSize { get; set; } = new NetworkDiagram.Size();

        /// <summary>
        /// Zoom as a percentage (scale times 100); each Draw updates it and IsOverTask uses it, so
        /// hit tests match the last frame drawn.
        /// </summary>
        private float zoom = AppActivity.zoomScale * 100;

        private Canvas canvas;

        /// <summary>
        /// All connectors, plus per-frame lists of the lines and blocks found on screen, which are
        /// cleared after each draw.
        /// </summary>
        ArrayList lines = new ArrayList();
        ArrayList visibleLines = new ArrayList();
        ArrayList visibleTasks = new ArrayList();

        Paint drawPaint = new Paint(PaintFlags.AntiAlias);
        #endregion Fields

        /// <summary>
        /// Offsets, pixel positions and rectangles reused by drawing and hit testing, so no objects
        /// are allocated per call.
        /// </summary>
        Point pOffset = new Point(0, 0);
        Point localOffset = new Point(0, 0);
        float pPositionX;
        float pPositionY;

        RectF blockRectangle_plusMinusSign = new RectF();
        RectF containedRect = new RectF();

        RectF linesVisibleDiagram = new RectF();
        RectF tasksVisibleDiagram = new RectF();

        /// <summary>
        /// Layout extent in grid cells: Width is the largest column used so far and Height the
        /// largest row.
        /// </summary>
        Size sizeBlocks = new Size();

        NetworkDiagramComponent networkDiagramComponent;

        /// <summary>
        /// Builds the layout at once through Init; with no component attached, the redraw requests
        /// and the MaxX and MaxY updates are skipped.
        /// </summary>
        public NetworkDiagram(Android.Content.Context context, MPPFile mPPFile, bool forPrint = false)
        {
            ForPrint = forPrint;
            Init(mPPFile);
        }

        /// <summary>
        /// Same as the other constructor, but keeps the component whose bounds and scroll position
        /// Draw reads and which redraws after layout changes.
        /// </summary>
        public NetworkDiagram(NetworkDiagramComponent NetworkDiagramComponent, Android.Content.Context context, MPPFile mPPFile, bool forPrint = false)
        {
            ForPrint = forPrint;
            networkDiagramComponent = NetworkDiagramComponent;
            Init(mPPFile);
        }


        #region Instance Methods

        /// <summary>
        /// Stores the project, resets the scroll offset and rebuilds the whole layout; calling it
        /// again loads another file.
        /// </summary>
        public void Init(MPPFile mPPFile)
        {
            this.MFile = mPPFile;
            Offset.X = Offset.Y = 0;
            Fill();
        }

        /// <summary>
        /// Check whether or not the specified task occupies the other task on a the same Y position on the diagram.
        /// </summary>
        /// <param name="task">The Task.</param>
        /// <returns>True if the Y position of the task is occupied by another task otherwise False.</returns>
        public bool PositionOccupied(NetworkDiagramTask task)
        {
            // Linear scan over all blocks; the task != tsk test keeps a block from matching its
            // own cell.
            foreach (NetworkDiagramTask tsk in Tasks)
            {
                if (task.PositionX == tsk.PositionX && task.PositionY == tsk.PositionY && task != tsk)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Moves the task down one row at a time until no other block shares its column and row,
        /// then grows the recorded height if needed. Example: a task at (2,3), with blocks at (2,3)
        /// and (2,4), ends at (2,5).
        /// </summary>
        public void SetOnPositionNotOccupied(NetworkDiagramTask task)
        {
            bool occupied;

            do
            {
                occupied = false;

                if (PositionOccupied(task))
                {
                    occupied = true;
                    task.PositionY++;
                }
            } while (occupied);

            // Check if the shifting this task is more than the height of the Network Diagram.
            // If so, set the new height.
            if (task.PositionY > sizeBlocks.Height)
            {
                sizeBlocks.Height = task.PositionY;
            }
        }


        /// <summary>
        /// Returns the first block whose task ID matches, or null; it matches on ID, not UniqueID.
        /// </summary>
        public NetworkDiagramTask TaskWithID(int ID)
        {
            if (Tasks != null)
            {
                foreach (NetworkDiagramTask tasks in Tasks)
                {
                    if (tasks.MppTask.ID == ID)
                    {
                        return tasks;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Rebuilds Tasks and lines from the active view in four steps: order the tasks after their
        /// predecessors, place each block from outline level and predecessor links, push successors
        /// to the right of their predecessors, then save positions and derive the displayed layout.
        /// </summary>
        public void Fill()
        {
            try
            {
                // An absent file or an empty task list returns at once, leaving Tasks and lines as
                // they were and requesting no redraw.
                if (this.MFile == null || this.MFile.ActiveViewData.AllTasks.Count == 0)
                    return;

                int j = 0;

                // Last block placed at each outline level, indexed by level; a task's parent is
                // the entry one level up. The array is sized by the task count, so levels at or
                // beyond that count are not recorded.
                NetworkDiagramTask[] arrLastSiblingPerOutlineLevel = new NetworkDiagramTask[this.MFile.ActiveViewData.AllTasks.Count];
                Tasks.Clear();
                lines.Clear();
                sizeBlocks.Width = 0;
                // Height starts at -1, so the first root task, placed at 1 + Height, lands on row
                // 0.
                sizeBlocks.Height = -1;
                Offset.X = Offset.Y = 0;

                ArrayList sortedTasks = new ArrayList();
                int a = 0;
                // With the project summary hidden, a first task of UniqueID 0 is skipped by
                // starting the scan at index 1.
                if (!this.MFile.ProjectHeader.ShowProjectSummaryTask)
                {
                    if (this.MFile.ActiveViewData.AllTasks.Count > 0)
                    {
                        if (((Task)this.MFile.ActiveViewData.AllTasks[0]).UniqueID == 0)
                        {
                            a = 1;
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                // Queue and accepted set drive the ordering: a dequeued task whose predecessor is
                // still in the queue and not yet accepted goes back to the end. Example: queue [B,
                // A], with B depending on A, requeues B, accepts A, then accepts B.
                Queue<Task> queue = new Queue<Task>(this.MFile.ActiveViewData.AllTasks.Count);
                Dictionary<int, bool> accept = new Dictionary<int, bool>(this.MFile.ActiveViewData.AllTasks.Count);

                for (int i = a; i < this.MFile.ActiveViewData.AllTasks.Count; i++)
                {
                    Task task = (Task)this.MFile.ActiveViewData.AllTasks[i];
                    if (task != null)
                    {
                        queue.Enqueue(task);
                    }
                }

                while (queue.Count > 0)
                {
                    Task task = queue.Dequeue();

                    // Is the predecessor even exist.
                    if (task.Predecessors != null && task.Predecessors.Count > 0)
                    {
                        bool ready = true;
                        foreach (MPPRelation relation in task.Predecessors)
                        {
                            if (queue.Contains(relation.RelTask) && !accept.ContainsKey(relation.RelTask.UniqueID))
                            {
                                queue.Enqueue(task);
                                ready = false;
                                break;
                            }
                        }
                        if (!ready)
                            continue;
                    }
                    // Accepting by UniqueID keeps a task from being added twice; null tasks enter
                    // sortedTasks but get no block.
                    if (!accept.ContainsKey(task.UniqueID))
                    {
                        accept.Add(task.UniqueID, true);
                        sortedTasks.Add(task);

                        if (task.IsNull == false)
                        {
                            NetworkDiagramTask item = new NetworkDiagramTask(task, zoom, ForPrint);

                            // A block is kept if either of its starting coordinates is not
                            // negative.
                            if (item.PositionX >= 0 || item.PositionY >= 0)
                                Tasks.Add(item);
                        }
                    }
                }

                j = 0;

                // Second pass places the blocks; j walks Tasks in step with the non-null entries
                // of sortedTasks.
                for (int i = 0; i < sortedTasks.Count; i++)
                {

                    Task task = (Task)sortedTasks[i];

                    if (task.IsNull == false)
                    {
                        NetworkDiagramTask ntask = (NetworkDiagramTask)Tasks[j++];
                        NetworkDiagramTask lastsibling = null;
                        try
                        {
                            // With a parent one level up, the block goes one column right of the
                            // parent. The first child takes the parent's row; a later child goes
                            // below the previous sibling's block height, e.g. parent (0,2) and
                            // previous sibling at row 2 with BlockHeight 3 gives (1,5). From the
                            // second task on, neither goes above the current layout height.
                            if (task.OutlineLevel - 1 >= 0 && (task.OutlineLevel - 1) < arrLastSiblingPerOutlineLevel.Length && arrLastSiblingPerOutlineLevel[task.OutlineLevel - 1] != null)
                            {
                                ntask.Parent = arrLastSiblingPerOutlineLevel[task.OutlineLevel - 1];
                                arrLastSiblingPerOutlineLevel[task.OutlineLevel - 1].Children.Add(ntask);
                                if (arrLastSiblingPerOutlineLevel[task.OutlineLevel - 1].Children.Count == 1)
                                {
                                    ntask.PositionX = arrLastSiblingPerOutlineLevel[task.OutlineLevel - 1].PositionX;
                                    ntask.PositionY = arrLastSiblingPerOutlineLevel[task.OutlineLevel - 1].PositionY;
                                    ntask.PositionX += 1;
                                    if (i > 0)
                                        ntask.PositionY = (int)Math.Max(ntask.PositionY, sizeBlocks.Height);
                                }
                                else
                                {
                                    ntask.PositionX = arrLastSiblingPerOutlineLevel[task.OutlineLevel - 1].PositionX;
                                    ntask.PositionY = arrLastSiblingPerOutlineLevel[task.OutlineLevel - 1].PositionY;
                                    ntask.PositionX += 1;

                                    // Children.Count - 2 picks the sibling before this one,
                                    // because this block was just appended.
                                    lastsibling = arrLastSiblingPerOutlineLevel[task.OutlineLevel - 1].Child(arrLastSiblingPerOutlineLevel[task.OutlineLevel - 1].Children.Count - 2);

                                    ntask.PositionY = (int)Math.Max(ntask.PositionY, lastsibling.PositionY + lastsibling.BlockHeight);
                                    if (i > 0)
                                        ntask.PositionY = (int)Math.Max(ntask.PositionY, sizeBlocks.Height);
                                }
                            }
                            else
                            {
                                // A task with no recorded parent starts a new root row below
                                // everything placed so far.
                                ntask.PositionX = 0;
                                ntask.PositionY = (int)(1 + sizeBlocks.Height);
                            }
                        }
                        catch (Exception error)
                        {
                            Toast.MakeText(Android.App.Application.Context, error.Message, ToastLength.Short).Show();
                        }
                        try
                        {
                            if (ntask.MppTask.Predecessors != null && ntask.MppTask.Predecessors.Count > 0)
                            {
                                MPPRelationList rl = ntask.MppTask.Predecessors;
                                int[] IDs = new int[rl.Count];
                                // Runs one body per predecessor relation, one at a time, since the
                                // bodies write ntask's position and add to lines.
                                System.Threading.Tasks.Parallel.For(0, rl.Count, new ParallelOptions { MaxDegreeOfParallelism = 1 }, (x) =>
                                {
                                    try
                                    {
                                        // IDs are collected so the pass after this loop can link
                                        // each predecessor found among the blocks.
                                        int id = rl[x].RelTask.ID;

                                        IDs[x] = id;

                                        // When the block has a previous sibling and the
                                        // predecessor is that sibling (or the block's own ID), it
                                        // moves one column right of the sibling, on the sibling's
                                        // row, and gets a line from it.
                                        if (lastsibling != null)
                                        {
                                            if (id == ntask.MppTask.ID || id == lastsibling.MppTask.ID)
                                            {
                                                ntask.PositionX = lastsibling.PositionX;
                                                ntask.PositionY = lastsibling.PositionY;
                                                ntask.PositionX += 1;
                                                this.lines.Add(new Line(lastsibling, ntask));
                                            }
                                        }
                                        else
                                        {
                                            // Check if the Predecessor is the previous item
                                            if (j - 1 - 1 >= 0 && ((NetworkDiagramTask)Tasks[j - 1 - 1]).MppTask.ID == id && id == ntask.MppTask.ID - 1)
                                            {
                                                // j was already incremented, so Tasks[j - 2] is the
                                                // block placed just before this one; it is used only
                                                // when its ID is exactly one less.
                                                NetworkDiagramTask Nt = (NetworkDiagramTask)Tasks[j - 1 - 1];
                                                ntask.PositionX = Nt.PositionX;
                                                ntask.PositionY = Nt.PositionY;
                                                ntask.PositionX += 1;
                                                this.lines.Add(new Line(Nt, ntask));
                                            }
                                            else
                                            {
                                                // Otherwise the predecessor is looked up by ID: one
                                                // under the same parent also gives its row, while
                                                // one under another parent sets only the column.
                                                NetworkDiagramTask relatedNt = TaskWithID(id);
                                                if (relatedNt != null)
                                                {
                                                    if (relatedNt.Parent == ntask.Parent)
                                                    {
                                                        ntask.PositionX = relatedNt.PositionX;
                                                        ntask.PositionY = relatedNt.PositionY;
                                                        ntask.PositionX += 1;
                                                    }
                                                    else
                                                        ntask.PositionX = 1 + relatedNt.PositionX;

                                                    this.lines.Add(new Line(relatedNt, ntask));
                                                }
                                            }

                                        }
                                    }
                                    catch (Exception error)
                                    {
                                        Toast.MakeText(Android.App.Application.Context, error.Message, ToastLength.Short).Show();
                                    }
                                });

                                int n = 0;
                                n = 0;
                                // For each collected ID found among the other blocks,
                                // SetPositionAndChildrenForPredecessor adjusts this block for that
                                // predecessor, and a Line is added from it.
                                while (IDs != null && n < IDs.Length)
                                {
                                    bool taskFound = false;
                                    for (int n1 = 0; n1 < Tasks.Count; n1++)
                                    {
                                        NetworkDiagramTask nTask = (NetworkDiagramTask)(Tasks[n1]);
                                        if (nTask.MppTask.ID == IDs[n] && nTask != ntask)
                                        {
                                            taskFound = true;
                                            ntask.SetPositionAndChildrenForPredecessor(this, nTask);
                                            lines.Add(new Line(nTask, ntask));
                                            break;
                                        }
                                    }
                                    n++;
                                }
                            }
                        }
                        catch (Exception error)
                        {
                            Toast.MakeText(Android.App.Application.Context, error.Message, ToastLength.Short).Show();
                        }

                        // Collisions are resolved after all moves, and the extent is grown
                        // afterwards, so later root rows and children are placed below this block.
                        SetOnPositionNotOccupied(ntask);

                        if (ntask.PositionX > sizeBlocks.Width)
                        {
                            sizeBlocks.Width = ntask.PositionX;
                        }

                        if (ntask.PositionY > sizeBlocks.Height)
                        {
                            sizeBlocks.Height = ntask.PositionY;
                        }
                        try
                        {
                            // Records this block as the latest at its outline level, so deeper
                            // tasks that follow take it as their parent and later siblings stack
                            // below it.
                            if (task.IsNull == false && task.OutlineLevel >= 0 && task.OutlineLevel < arrLastSiblingPerOutlineLevel.Length)
                            {
                                arrLastSiblingPerOutlineLevel[task.OutlineLevel] = ntask;
                            }
                        }
                        catch (Exception error)
                        {
                            Toast.MakeText(Android.App.Application.Context, error.Message, ToastLength.Short).Show();
                        }
                    }
                }

                // Passes repeat while any successor is not right of its predecessor, calling
                // SetPositionAndChildrenForPredecessor for it; a pass with no such line ends the
                // loop, and 500 passes is the upper bound.
                int adjustCount = 0;
                int adjustCountMax = 500;
                bool linesAdjusted;
                do
                {
                    linesAdjusted = true;

                    Parallel.ForEach(lines, new ParallelOptions { MaxDegreeOfParallelism = 1 }, (line) =>
                   {
                       Line L = line as Line;

                       if (L.first.PositionX >= L.last.PositionX)
                       {
                           L.last.SetPositionAndChildrenForPredecessor(this, L.first);
                           linesAdjusted = false;
                       }
                   });

                    adjustCount++;
                } while (!linesAdjusted && adjustCount < adjustCountMax);

                // These positions are the full, uncollapsed layout; they are saved as the initial
                // positions that RecalculatePosition starts from on every expand or collapse.
                filled = true;

                foreach (NetworkDiagramTask nTask in Tasks)
                {
                    nTask.InitialPositionX = nTask.PositionX;
                    nTask.InitialPositionY = nTask.PositionY;
                }

                RecalculatePosition();

                sortedTasks.Clear();
            }
            catch (Exception error)
            {
                Toast.MakeText(Android.App.Application.Context, error.Message, ToastLength.Short).Show();
            }

            (AppActivity.RunOnUiThreadHelper).Execute(() =>
            {
                // Runs through the UI-thread helper, also after a caught error, because the
                // request sits outside the try.
                networkDiagramComponent?.Invalidate();
            });

        }


        /// <summary>
        /// Restores the saved layout, removes rows that no visible block uses, updates the
        /// component's MaxX and MaxY from visible blocks, and pulls successors left wherever a
        /// hidden predecessor's visible parent stands in for it.
        /// </summary>
        public void RecalculatePosition()
        {
            // Indexed by row number, which requires every visible block's row to lie between 0 and
            // Tasks.Count.
            bool[] arrYPosInUse = new bool[Tasks.Count + 1];
            int[] arrOffSets = new int[Tasks.Count + 1];

            foreach (NetworkDiagramTask nTask in Tasks)
            {
                nTask.PositionX = nTask.InitialPositionX;
                nTask.PositionY = nTask.InitialPositionY;
            }

            foreach (NetworkDiagramTask nTask in Tasks)
            {
                if (nTask.Visible)
                    arrYPosInUse[nTask.PositionY] = true;
            }
            // arrOffSets[i] counts the unused rows from 1 up to i, and row 0 keeps 0. Example:
            // with three tasks on rows 0, 2 and 3 the offsets are 0, 1, 1, 1, so rows 2 and 3 move
            // up to 1 and 2.
            for (int i = 1; i <= Tasks.Count; i++)
            {
                if (arrYPosInUse[i])
                {
                    //if arrYPosInUse is true, then the Y position of the current task is used and no more space needs to be made for that Y position.
                    arrOffSets[i] = arrOffSets[i - 1];
                }
                else
                {
                    // if arrYPosInUse is false then the Y position of the current task is not used and more space needs to be made for that Y position.
                    arrOffSets[i] = 1 + arrOffSets[i - 1];
                }
            }


            if (networkDiagramComponent != null)
            {
                networkDiagramComponent.MaxY = 0;
                networkDiagramComponent.MaxX = 0;
            }

            foreach (NetworkDiagramTask nTask in Tasks)
            {
                // Hidden blocks shift too, each by the count for its own row.
                nTask.PositionY -= arrOffSets[nTask.PositionY];
                if (networkDiagramComponent == null)
                    continue;

                if (nTask.PositionY > networkDiagramComponent.MaxY && nTask.Visible)
                {
                    networkDiagramComponent.MaxY = nTask.PositionY;
                }
                if (nTask.PositionX > networkDiagramComponent.MaxX && nTask.Visible)
                {
                    networkDiagramComponent.MaxX = nTask.PositionX;
                }
            }

            // For a line whose predecessor is hidden and successor visible, the successor moves to
            // the column after the predecessor's visible parent; with more than two incoming lines
            // it also goes past the rightmost visible predecessor. Its successors are then pulled
            // after it.
            foreach (Line line in lines)
            {
                if (!line.first.Visible && line.last.Visible)
                {
                    NetworkDiagramTask nTask = line.first.VisibleParent;
                    if (line.last.LinesFromPredecessors.Count > 2)
                    {
                        float max = 0;
                        foreach (Line line2 in line.last.LinesFromPredecessors)
                        {
                            if (line2.Visible && line2.first.PositionX > max)
                            {
                                max = line2.first.PositionX;
                            }
                        }

                        // Example: visible parent at column 1 and visible predecessors at columns
                        // 2 and 4 give max(2, 5) = 5.
                        line.last.PositionX = (int)Math.Max(nTask.PositionX + 1, max + 1);

                    }
                    else
                    {
                        line.last.PositionX = nTask.PositionX + 1;
                    }

                    MoveSuccessorsLeft(line.last);
                }
            }
        }


        /// <summary>
        /// Walks the visible outgoing lines and pulls each successor left to one column past nTask,
        /// or past its rightmost visible predecessor when it has more than two, never right; it
        /// recurses only from successors that moved. Example: nTask at column 2 and a
        /// single-predecessor successor at 5 moves it to 3, then checks its successors.
        /// </summary>
        private void MoveSuccessorsLeft(NetworkDiagramTask nTask)
        {
            foreach (Line line in nTask.LinesToSuccessors)
            {
                bool moved = false;
                if (line.Visible)
                {
                    if (line.last.LinesFromPredecessors.Count > 2)
                    {
                        float max = 0;
                        foreach (Line line2 in line.last.LinesFromPredecessors)
                        {
                            if (line2.Visible && line2.first.PositionX > max)
                            {
                                max = line2.first.PositionX;
                            }
                        }

                        if (line.last.PositionX > (int)Math.Max(nTask.PositionX + 1, max + 1))
                        {
                            line.last.PositionX = (int)Math.Max(nTask.PositionX + 1, max + 1);
                            moved = true;
                        }
                    }
                    else
                    {
                        if (line.last.PositionX > nTask.PositionX + 1)
                        {
                            line.last.PositionX = nTask.PositionX + 1;
                            moved = true;
                        }
                    }
                    if (moved)
                        MoveSuccessorsLeft(line.last);
                }
            }
        }

        #region Drawing Methods

        /// <summary>
        /// Entry point for painting: keeps the canvas for Dispose, sets the shared PSize for this
        /// zoom before any line or block reads it, and draws in print mode when the diagram was
        /// built for printing.
        /// </summary>
        public void Draw(Canvas canvas, float Zoom)
        {
            this.canvas = canvas;
            NetworkDiagramTask.StaticSizePixels(Zoom, PSize);
            Draw(canvas, Zoom, ForPrint);
        }

        /// <summary>
        /// Paints lines first and blocks over them, each limited to what falls inside the
        /// component's panel.
        /// </summary>
        public void Draw(Canvas canvas, float zoom, bool IsPrinting)
        {
            if (!IsPrinting)
            {
                // Opaque white background on screen; when printing, the target keeps its own
                // background.
                canvas.DrawARGB(255, 255, 255, 255);
            }

            if (filled == false)
                return;

            this.zoom = zoom;

            // Lines are tested in panel pixel space, from 0,0 to the component's Right and Bottom.
            linesVisibleDiagram.Left = 0;
            linesVisibleDiagram.Top = 0;
            linesVisibleDiagram.Right = networkDiagramComponent.Right; //width of the pannel
            linesVisibleDiagram.Bottom = networkDiagramComponent.Bottom;    //height of the pannel

            // Blocks are tested in diagram space shifted by the scroll position. Example: CurrentX
            // -300 and Right 800 give a horizontal window from 300 to 1100.
            tasksVisibleDiagram.Left = -(float)networkDiagramComponent.CurrentX;
            tasksVisibleDiagram.Top = -(float)networkDiagramComponent.CurrentY;
            tasksVisibleDiagram.Right = -(float)(networkDiagramComponent.CurrentX - networkDiagramComponent.Right);
            tasksVisibleDiagram.Bottom = -(float)(networkDiagramComponent.CurrentY - networkDiagramComponent.Bottom);

            try
            {
                if (Tasks != null && Tasks.Count >= 1)
                {
                    try
                    {
                        NetworkDiagramTask currentTask = (NetworkDiagramTask)Tasks[0];
                        // When the file has a focused task, FocusedTask becomes a new block built
                        // from it; otherwise the first block is marked selected and focused.
                        if (MFile.FocusedTask != null)
                        {
                            this.FocusedTask = new NetworkDiagramTask(MFile.FocusedTask, this.zoom, IsPrinting);
                        }
                        else
                        {
                            currentTask.Selected = true;
                            this.FocusedTask = currentTask;
                        }
                    }
                    catch (Exception error)
                    {
                        Toast.MakeText(Android.App.Application.Context, error.Message, ToastLength.Short).Show();
                    }
                }
                else
                {
                    // With no blocks, only the paint's text size is set before the line and block
                    // passes run.
                    drawPaint.TextSize = 8;
                }


                // Scroll offset is negated into localOffset, the offset passed to every line and
                // block.
                localOffset.X = -Offset.X;
                localOffset.Y = -Offset.Y;

                try
                {
                    // Corner bevel is 5% and the horizontal lead-out 15% of the zoom value, so 5
                    // and 15 pixels at zoom 100.
                    float corner = 0.05f * zoom;
                    float xOffset = zoom * 0.15f;
                    // Coordinates and visibility are computed concurrently, so additions to the
                    // shared list are locked; drawing happens afterwards on this thread.
                    Parallel.ForEach(lines, (line) =>
                    {
                        Line L = line as Line;

                        if (L.Visible)
                        {
                            L.SetLineCoordinates(zoom, localOffset, corner, xOffset);

                            if (L.WithinCanvas(linesVisibleDiagram, L.pts))
                            {
                                lock (visibleLines)
                                {
                                    visibleLines.Add(line);
                                }
                            }
                        }
                    });

                    foreach (Line L in visibleLines)
                    {
                        if (L != null)
                        {
                            // The last argument is true when the successor's column is right of
                            // the predecessor's.
                            L.Draw(canvas, drawPaint, localOffset, this.zoom, (L.first.PositionX < L.last.PositionX));
                        }
                    }
                    // Cleared so the next frame starts with an empty list.
                    visibleLines.Clear();
                }
                catch (Exception error)
                {
                    Toast.MakeText(Android.App.Application.Context, error.Message, ToastLength.Short).Show();
                }

                try
                {
                    // Same pattern for blocks: concurrent visibility tests into a locked list,
                    // then drawing one block at a time.
                    Parallel.ForEach(Tasks, (ntask) =>
                    {
                        NetworkDiagramTask NT = ntask as NetworkDiagramTask;
                        if (NT.Visible)
                        {
                            if (NT.WithinCanvas(tasksVisibleDiagram, this.zoom))
                            {
                                lock (visibleTasks)
                                {
                                    visibleTasks.Add(ntask);
                                }
                            }
                        }
                    });

                    foreach (NetworkDiagramTask NT in visibleTasks)
                    {
                        if (NT != null && NT.Visible)
                        {
                            NT.Draw(canvas, drawPaint, localOffset, this.zoom, IsPrinting);
                        }
                    }
                    visibleTasks.Clear();
                }
                catch (Exception error)
                {
                    Toast.MakeText(Android.App.Application.Context, error.Message, ToastLength.Short).Show();
                }
            }
            catch (Exception error)
            {
                Toast.MakeText(Android.App.Application.Context, error.Message, ToastLength.Short).Show();
            }
        }

        #endregion Drawing Methods

        #region Selection Methods

        /// <summary>
        /// Method to get the task at this point or null.
        /// </summary>
        /// <param name="x">The clicked horizontal point.</param>
        /// <param name="y">The clicked verticle point.</param>
        /// <returns>The task at this location if there is one; null otherwise.</returns>
        public NetworkDiagramTask IsOverTask(float x, float y)
        {
            pOffset.X = -Offset.X;
            pOffset.Y = -Offset.Y;

            foreach (NetworkDiagramTask ntask in Tasks)
            {
                if (ntask.Visible)
                {
                    // Block position in pixels, using the same negated offset as Draw, so the hit
                    // rectangle matches the drawn block.
                    ntask.PositionPixels(pOffset, zoom, ref pPositionX, ref pPositionY, PSize);

                    blockRectangle_plusMinusSign.Left = pPositionX;
                    blockRectangle_plusMinusSign.Top = pPositionY;
                    blockRectangle_plusMinusSign.Right = pPositionX + PSize.Width;
                    blockRectangle_plusMinusSign.Bottom = pPositionY + PSize.Height;

                    // Zero-size rectangle at the touch point; Contains then tests the point
                    // against the block, edges included.
                    containedRect.Left = x;
                    containedRect.Top = y;
                    containedRect.Right = x;
                    containedRect.Bottom = y;
                    if (blockRectangle_plusMinusSign.Contains(containedRect))
                    {
                        // A hit clears every selection, selects this block, passes it to the file
                        // and the activity, and requests a redraw.
                        foreach (NetworkDiagramTask item in Tasks)
                        {
                            item.Selected = false;
                        }
                        ntask.Selected = true;
                        FocusedTask = ntask;
                        MFile.FocusedTask = FocusedTask.MppTask;
                        AppActivity.appActivity.SelectedTaskOrResource = ntask.MppTask;

                        if (networkDiagramComponent != null)
                        {
                            networkDiagramComponent.Invalidate();
                        }

                        return ntask;
                    }
                    else
                    {
                        // Second target is a small box above the block's left side, where the plus
                        // or minus sign is; at zoom 100, for a block 100 wide at (0,0), it spans x
                        // 10 to 22 and y -15 to -3.
                        blockRectangle_plusMinusSign.Left = pPositionX + PSize.Width * 0.1f;
                        blockRectangle_plusMinusSign.Top = pPositionY - 0.15f * zoom;
                        blockRectangle_plusMinusSign.Right = pPositionX + PSize.Width * 0.1f + 0.12f * zoom;
                        blockRectangle_plusMinusSign.Bottom = pPositionY - 0.03f * zoom;
                        if (blockRectangle_plusMinusSign.Contains(containedRect))
                        {
                            foreach (NetworkDiagramTask item in Tasks)
                            {
                                item.Selected = false;
                            }
                            ntask.Selected = true;
                            FocusedTask = ntask;
                            MFile.FocusedTask = FocusedTask.MppTask;
                            AppActivity.appActivity.SelectedTaskOrResource = ntask.MppTask;

                            // A hit on the sign toggles collapse and returns null, because no
                            // block was picked.
                            if (ntask.MppTask.Collapsed)
                            {
                                ExpandTask();
                            }
                            else
                            {
                                CollapseTask();
                            }
                            return null;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Acts on FocusedTask, so a block must be focused first; the layout is rebuilt and then
        /// redrawn.
        /// </summary>
        public void ExpandTask()
        {
            FocusedTask.MppTask.Collapsed = false;
            RecalculatePosition();

            if (networkDiagramComponent != null)
            {
                networkDiagramComponent.Invalidate();
            }
        }

        /// <summary>
        /// Mirror of ExpandTask: collapses the focused task, then rebuilds the layout and redraws.
        /// </summary>
        public void CollapseTask()
        {
            FocusedTask.MppTask.Collapsed = true;
            RecalculatePosition();

            if (networkDiagramComponent != null)
            {
                networkDiagramComponent.Invalidate();
            }
        }

        /// <summary>
        /// Expands tasks whose outline level is below level and collapses the rest. Example: level
        /// 2 expands levels 0 and 1 and collapses level 2 and deeper.
        /// </summary>
        public void ShowLevel(int level)
        {
            foreach (NetworkDiagramTask task in Tasks)
            {
                if (task.MppTask.OutlineLevel < level)
                {
                    task.MppTask.Collapsed = false;
                }
                else
                {
                    task.MppTask.Collapsed = true;
                }
            }
            RecalculatePosition();

            // Requests a redraw from the component.
            if (networkDiagramComponent != null)
            {
                networkDiagramComponent.Invalidate();
            }
        }

        /// <summary>
        /// Clears Collapsed on every task, so all blocks can show again once the layout is rebuilt.
        /// </summary>
        public void ExpandAll()
        {
            foreach (NetworkDiagramTask task in Tasks)
            {
                task.MppTask.Collapsed = false;
            }
            RecalculatePosition();
            if (networkDiagramComponent != null)
            {
                networkDiagramComponent.Invalidate();
            }
        }

        #endregion Selection Methods


        #endregion Instance Methods

        /// <summary>
        /// Clears both lists and disposes the canvas kept by the last Draw(canvas, Zoom) call; the
        /// blocks are not disposed here.
        /// </summary>
        public void Dispose()
        {
            if (Tasks != null)
            {
                Tasks.Clear();
            }
            if (lines != null)
            {
                lines.Clear();
            }
            if (canvas != null)
            {
                canvas.Dispose();
                canvas = null;
            }
        }
    }


}
