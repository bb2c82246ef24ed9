using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using ValdeTra.Support.Collections;
using Console = System.Console;
using Environment = System.Environment;
using ValdeTra.Mpp;
using Android.Graphics.Drawables;
using Thread = System.Threading.Thread;
using System.Threading.Tasks;

namespace ProjectViewer_android
{
    /// <summary>
    /// The codeNetworkDiagram class generates a representation of "Task relationships"
    /// where each task is shown as a shape containing the start date, the task name,
    /// and the finish date. For those tasks that have successors,
    /// a line representing the relationship is drawn.
    /// The position of each task is driven by the position of its predecessors, or
    /// its summary task if there are no predecessors.
    /// Any task that has no predecessors or for which the
    /// predecessor would cause a task to other than to the right are placed further
    /// to the right with the intent that no task will have an ability to have more
    /// than one task overlap another. This eliminates overlapped lines. This goal
    /// is not 100% successful.
    /// 
    /// First, tasks that have no predecessors are grouped by their
    /// summary task making the presentation more readable. These are then placed
    /// in the next available position (“Block”) where no task has been positioned. This
    /// becomes the first column of blocks.
    /// Next the remaining tasks are grouped by their predecessors except tasks who
    /// predecessor has been placed in the first column. Any tasks who predecessor is
    /// in the first column are placed in their position block to the right of the
    /// predecessor. The predecessor is then re-positioned on top of each successor.
    /// This continues until no successors of that predecessor are in the first
    /// column. If the predecessor is not in the first column, it is skipped. The
    /// position of the successor can be either the block to the right, or above
    /// successively or another task up and then to the right or both, insuring that
    /// no blocks overlap. The method errs on the side of lessening task overlap
    /// rather than insuring minimization of the diagram size. Then repeat the
    /// process for the tasks first or lowest order predecessors in the second column
    /// and so on. Each time at the end, obtain the maximum height of each column,
    /// then add the column to its left plus 1. This will be the x value for each
    /// block in that column. In this way, the corners of lines become fewer, and the
    /// page width and height is reduced.
    /// 
    ///  The colors and sizes of the blocks represent the task colors and types.
    ///  Symbols within a block on the left and right show the
    ///  constraints. Critical path tasks are colored differently. The relationship lines also
    ///  show the difference between critical and non-critical.
    /// </summary>
    public class NetworkDiagram : IDisposable
    {
        public MPPFile MFile { get; set; }
        public ArrayList Tasks { get; set; } = new ArrayList();
        public Point Offset { get; set; } = new Point(0, 0);
        public NetworkDiagramTask FocusedTask { get; set; }
        /// <summary>
        /// Block size in pixels for the current zoom. It is static, so every diagram shares it.
        /// </summary>
        public static Size PSize { get; set; } = new Size();  // block size

        private bool filled;
        private Canvas canvas;

        /// <summary>
        /// The zoom is kept as a percentage. Draw replaces it with the zoom it is given.
        /// </summary>
        private float zoom = AppActivity.zoomScale * 100;
        public bool ForPrint { get; private set; }

        public NetworkDiagram(Context context, MPPFile mPPFile, bool forPrint = false)
        {
            ForPrint = forPrint;
            Init(mPPFile);
        }

        NetworkDiagramComponent networkDiagramComponent { get; set; }


        public NetworkDiagram(NetworkDiagramComponent NetworkDiagramComponent, Context context, MPPFile mPPFile, bool forPrint = false)
        {
            ForPrint = forPrint;
            networkDiagramComponent = NetworkDiagramComponent;
            Init(mPPFile);
        }

        public void Init(MPPFile mPPFile)
        {
            this.MFile = mPPFile;
            Offset.X = Offset.Y = 0;
            Fill();
        }

        /// <summary>
        /// Checks for existing task at position X and Y
        /// </summary>
        /// <param name="task"></param>
        /// <returns>true if another task already exists at the given position</returns>
        public bool PositionOccupied(NetworkDiagramTask task)
        {
            foreach (NetworkDiagramTask ntask in Tasks)
            {
                if (task.PositionX == ntask.PositionX
                    && task.PositionY == ntask.PositionY
                    && task != ntask)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks for existing task at position X and Y and increments Y until
        /// a free position is found.
        /// </summary>
        /// <param name="task"></param>
        public void SetOnPositionNotOccupied(NetworkDiagramTask task)
        {
            bool test;
            do
            {
                test = false;
                if (PositionOccupied(task))
                {
                    test = true;

                    task.PositionY++;
                }

            } while (test);
            // The final row is kept as the lowest row used, so the later tasks that start from
            // sizeBlocks.Height stay below it.
            if (task.PositionY > this.sizeBlocks.Height)
            {
                this.sizeBlocks.Height = task.PositionY;
            }
        }

        /// <summary>
        /// Search for a task by its ID, returns a codeNetworkDiagramTask
        /// whose MppTask proprty has the given ID 
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public NetworkDiagramTask TaskWithID(int ID)
        {
            if (Tasks != null)
            {
                foreach (NetworkDiagramTask ntask in Tasks)
                {
                    if (ntask.MppTask.ID == ID)
                    {
                        return ntask;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Creates the array of codeNetworkDiagramTasks which will be drawn.
        /// Values are given for X and Y which are the positions of the blocks.
        /// The lines radiate from the right side middle of the block of a predecessor to the left side middle
        /// of the block of the successor.
        /// Within their width and height, the block contains the start date, the task name, and the
        /// finish date.
        ///
        /// The tasks are first ordered so that predecessors come before their successors.
        /// 
        /// For each task
        ///    if the task has no predecessors
        ///       set the X, Y to Offsets from Summary Task or indents from left edge.
        ///           No predecessors and no summary task - use offsets and indents
        ///       Then make sure the X,Y is not already occupied
        ///     the handle the remaining tasks
        ///     If the task has predecessors
        ///       if the task is a continuation of the sequence from last task to the right
        ///            then set the position to the next block to the right
        ///        For each Predecessor of the Task
        ///           if the predecessor is already positioned
        ///              continue
        ///           set the predecessor's X to that of the Task -1
        ///           set the predecessor's Y to that of the Task +1
        ///           
        ///           when complete with this loop, check the already positioned tasks
        ///           to see if any are predecessors of this task if the
        ///           current position of tasks X,Y for those are to the left or up 
        ///           from this task, reposition them to the same as this task with
        ///           an X offset - e.g. left by 1
        ///
        /// </summary>
        public void Fill()
        {
            try
            {
                if (MFile == null
                   || MFile.ActiveViewData.AllTasks.Count == 0)
                {
                    return;
                }

                bool LinesOk;
                int iterations;
                int maxIterations;

                // This holds the last task placed at each outline level, indexed by level. A
                // task's parent is the last task seen one level above it, so the tasks must be
                // visited in outline order.
                NetworkDiagramTask[] lastOutlineLevelTasks = new NetworkDiagramTask[MFile.ActiveViewData.AllTasks.Count];

                Tasks.Clear();

                lines.Clear();

                // use the width to calculate the maximum Y position. This can be obtained
                // in the long run before all blocks are positioned.
                sizeBlocks.Width = 0;
                // Starting at -1 lets the first top-level task land on row 0 through 1 + Height
                // below. After that, Height is the lowest row used so far.
                sizeBlocks.Height = -1;

                Offset.X = 0;
                Offset.Y = 0;

                // create a temporary list of codeMpp_Tasks
                ArrayList taskArrayList = new ArrayList();

                int arrayStart = 0;
                // With the project summary task hidden, the task with UniqueID 0 is skipped if it
                // comes first. The rest of the tasks are then laid out as top-level blocks.
                if (!MFile.ProjectHeader.ShowProjectSummaryTask)
                {
                    // need at least one task that is not a summary task
                    if (MFile.ActiveViewData.AllTasks.Count <= 0)
                    {
                        return;
                    }
                    if (((ValdeTra.Mpp.Task)MFile.ActiveViewData.AllTasks[0]).UniqueID == 0)
                    {
                        arrayStart = 1;
                    }
                }

                Queue<ValdeTra.Mpp.Task> queue = new Queue<ValdeTra.Mpp.Task>(MFile.ActiveViewData.AllTasks.Count);
                Dictionary<int, bool> dict = new Dictionary<int, bool>(MFile.ActiveViewData.AllTasks.Count);

                for (int x = arrayStart; x < MFile.ActiveViewData.AllTasks.Count; x++)
                {
                    ValdeTra.Mpp.Task pTask = (ValdeTra.Mpp.Task)MFile.ActiveViewData.AllTasks[x];
                    if (pTask is null)
                    {
                        // should never happen but...
                        continue;
                    }
                    queue.Enqueue(pTask);
                }
                // Tasks are ordered so that each predecessor is placed before its successors. A
                // task is pushed to the back of the queue while any of its predecessors is still
                // waiting in the queue, and it is taken only once all of them have been taken.
                while (queue.Count > 0)
                {
                    ValdeTra.Mpp.Task pTask = queue.Dequeue();
                    if (pTask.Predecessors != null && pTask.Predecessors.Count > 0)
                    {
                        bool ok = true;
                        foreach (MPPRelation rl in pTask.Predecessors)
                        {
                            // The check uses the dictionary of tasks already taken, so a
                            // predecessor that was taken earlier never holds a task back, even if
                            // another copy of it is still queued.
                            if (queue.Contains(rl.RelTask) && (!dict.ContainsKey(rl.RelTask.UniqueID)))
                            {
                                queue.Enqueue(pTask);
                                ok = false;
                                break;
                            }
                        }
                        if (!ok)
                        {
                            continue;
                        }
                    }
                    // Duplicate UniqueIDs are dropped, so each task is laid out once. Null tasks
                    // still enter taskArrayList, which the positioning loop must skip.
                    if (!dict.ContainsKey(pTask.UniqueID))
                    {
                        dict.Add(pTask.UniqueID, true);
                        taskArrayList.Add(pTask);
                        if (!pTask.IsNull)
                        {
                            NetworkDiagramTask task = new NetworkDiagramTask(pTask, zoom, ForPrint);
                            if (task.PositionX >= 0 || task.PositionY >= 0)
                            {
                                Tasks.Add(task);
                            }
                        }
                    }
                }

                int ik = 0;
                // loop through all tasks and position the NetworkDiagramTask objects
                for (int i = 0; i < taskArrayList.Count; i++)
                {
                    ValdeTra.Mpp.Task pTask;
                    NetworkDiagramTask ntask;
                    NetworkDiagramTask lastsibling;
                    pTask = (ValdeTra.Mpp.Task)taskArrayList[i];
                    if (pTask.IsNull)
                    {
                        continue;
                    }
                    // Tasks gets one entry for each non-null task, in the order of taskArrayList.
                    // So ik walks both lists together, and ik - 1 is the index of ntask itself.
                    ntask = (NetworkDiagramTask)Tasks[ik++];
                    lastsibling = null;
                    try
                    {
                        // The level - 1 lookup finds the parent. Level 0 tasks, or tasks with no
                        // parent recorded, fall through to the else branch and start a new row at
                        // column 0.
                        if (pTask.OutlineLevel - 1 >= 0 && pTask.OutlineLevel - 1 < lastOutlineLevelTasks.Length
                                    && lastOutlineLevelTasks[pTask.OutlineLevel - 1] != null)
                        {
                            ntask.Parent = lastOutlineLevelTasks[pTask.OutlineLevel - 1];
                            lastOutlineLevelTasks[pTask.OutlineLevel - 1].Children.Add(ntask);
                            // The first child goes one column to the right of its parent. From the
                            // second task on, it also goes no higher than the lowest row used so
                            // far, so it cannot climb into rows that are already laid out.
                            if (lastOutlineLevelTasks[pTask.OutlineLevel - 1].Children.Count == 1)
                            {
                                // this is the first child
                                ntask.PositionX = lastOutlineLevelTasks[pTask.OutlineLevel - 1].PositionX;
                                ntask.PositionY = lastOutlineLevelTasks[pTask.OutlineLevel - 1].PositionY;
                                ntask.PositionX++;
                                if (i > 0)
                                {
                                    ntask.PositionY = (int)Math.Max(ntask.PositionY, sizeBlocks.Height);
                                }
                            }
                            else
                            {
                                // this is another child
                                ntask.PositionX = lastOutlineLevelTasks[pTask.OutlineLevel - 1].PositionX;
                                ntask.PositionY = lastOutlineLevelTasks[pTask.OutlineLevel - 1].PositionY;
                                ntask.PositionX++;
                                // Children.Count - 2 is the sibling placed just before this one,
                                // because ntask was already added.
                                lastsibling = lastOutlineLevelTasks[pTask.OutlineLevel - 1].Child(lastOutlineLevelTasks[pTask.OutlineLevel - 1].Children.Count - 2);
                                // A later child starts below the previous sibling by that
                                // sibling's block height, in rows.
                                ntask.PositionY = (int)Math.Max(ntask.PositionY, lastsibling.PositionY + lastsibling.BlockHeight);
                                if (i > 0)
                                {
                                    ntask.PositionY = (int)Math.Max(ntask.PositionY, sizeBlocks.Height);
                                }
                            }
                        }
                        else
                        {
                            ntask.PositionX = 0;
                            // A top-level task starts a new row below everything placed so far.
                            ntask.PositionY = (int)(1 + sizeBlocks.Height);  // added 1
                        }
                    }
                    catch (Exception e)
                    {
                        Android.Widget.Toast.MakeText(Android.App.Application.Context, e.Message, Android.Widget.ToastLength.Short).Show();
                    }
                    // position this task if there are other tasks before it
                    try
                    {
                        if (ntask.MppTask.Predecessors != null && ntask.MppTask.Predecessors.Count > 0)
                        {
                            MPPRelationList rl = ntask.MppTask.Predecessors;
                            int[] IDs = new int[rl.Count];
                            // Each predecessor ID is recorded in IDs by its own index, so the loop
                            // that follows sees every ID no matter what order the parallel bodies
                            // run in.
                            Parallel.For(0, rl.Count, new ParallelOptions { MaxDegreeOfParallelism = 1 }, (x) =>
                            {
                                try
                                {
                                    int id = rl[x].RelTask.ID;
                                    IDs[x] = id;
                                    if (lastsibling != null)
                                    {
                                        // A predecessor that is the task itself or the previous
                                        // sibling puts the task one column to the right of the
                                        // sibling, on the sibling's row.
                                        if (id == ntask.MppTask.ID || id == lastsibling.MppTask.ID)
                                        {
                                            ntask.PositionX = lastsibling.PositionX;  // this is the original task
                                            ntask.PositionY = lastsibling.PositionY;
                                            ntask.PositionX++;
                                            lines.Add(new Line(lastsibling, ntask));
                                            return;
                                        }
                                    }
                                    // Tasks[ik - 2] is the task placed just before this one. When
                                    // it is the predecessor and its ID is one less, the chain goes
                                    // on along the same row, one column further right.
                                    if (ik - 1 - 1 >= 0 && ((NetworkDiagramTask)Tasks[ik - 1 - 1]).MppTask.ID == id
                                                && id == ntask.MppTask.ID - 1)
                                    {
                                        NetworkDiagramTask relTask = (NetworkDiagramTask)Tasks[ik - 1 - 1];
                                        ntask.PositionX = relTask.PositionX;
                                        ntask.PositionY = relTask.PositionY;
                                        ntask.PositionX++;
                                        lines.Add(new Line(relTask, ntask));
                                    }
                                    else
                                    {
                                        NetworkDiagramTask mask = TaskWithID(id);
                                        if (mask != null)
                                        {
                                            // A predecessor under the same parent also gives its
                                            // row. A predecessor under another parent moves the
                                            // task one column right of it, and the row is kept.
                                            if (mask.Parent == ntask.Parent)
                                            {
                                                ntask.PositionX = mask.PositionX;
                                                ntask.PositionY = mask.PositionY;
                                                ntask.PositionX++;
                                            }
                                            else
                                            {
                                                ntask.PositionX = 1 + mask.PositionX;
                                            }
                                            lines.Add(new Line(mask, ntask));
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    Android.Widget.Toast.MakeText(Android.App.Application.Context, e.Message, Android.Widget.ToastLength.Short).Show();
                                }
                            });
                            // Second pass over the predecessor IDs. The position is adjusted again
                            // against each predecessor found in Tasks, and a line is recorded for
                            // it. A task never counts as its own predecessor here.
                            for (int x = 0; IDs != null && x < IDs.Length; x++)
                            {
                                bool found = false;
                                for (int y = 0; y < Tasks.Count; y++)
                                {
                                    var predecessingTask = ((NetworkDiagramTask)Tasks[y]);
                                    if (predecessingTask.MppTask.ID == IDs[x] && predecessingTask != ntask)
                                    {
                                        found = true;
                                        ntask.SetPositionAndChildrenForPredecessor(this, predecessingTask);
                                        lines.Add(new Line(predecessingTask, ntask));
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Android.Widget.Toast.MakeText(Android.App.Application.Context, e.Message, Android.Widget.ToastLength.Short).Show();
                    }
                    // Placement may have landed on a cell that is already taken. The task is
                    // pushed down until its cell is free, and sizeBlocks is extended to match.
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
                        if (!pTask.IsNull
                              && pTask.OutlineLevel >= 0 && pTask.OutlineLevel < lastOutlineLevelTasks.Length)
                        {
                            lastOutlineLevelTasks[pTask.OutlineLevel] = ntask;  // this is the last child at 
                            // this level
                        }
                    }
                    catch (Exception e)
                    {
                        Android.Widget.Toast.MakeText(Android.App.Application.Context, e.Message, Android.Widget.ToastLength.Short).Show();
                    }
                }
                // Moving a successor can put another line out of order, so the pass is repeated
                // until every line runs left to right. The cap of 500 passes makes the loop end
                // even if the positions never settle.
                iterations = 0;
                maxIterations = 500;
                do
                {
                    LinesOk = true;
                    Parallel.ForEach(lines, new ParallelOptions { MaxDegreeOfParallelism = 1 }, (line) =>
                    {
                        if (line is Line)
                        {
                            Line l = line as Line;
                            if (l.first.PositionX >= l.last.PositionX)
                            {
                                // this is a warning situation where the predecessor 
                                // is to the right of the successor.
                                //
                                l.last.SetPositionAndChildrenForPredecessor(this, l.first);
                                LinesOk = false;
                            }
                        }
                    });
                    iterations++;
                }
                while (!LinesOk && iterations < maxIterations);
                filled = true;
                foreach (NetworkDiagramTask ntask in Tasks)
                {
                    // These positions are the layout with everything unfolded. RecalculatePosition
                    // always starts again from them, so folding and unfolding do not drift.
                    ntask.InitialPositionX = ntask.PositionX;
                    ntask.InitialPositionY = ntask.PositionY;
                }
                RecalculatePosition();
                taskArrayList.Clear();
            }
            catch (Exception e)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, e.Message, Android.Widget.ToastLength.Short).Show();
            }
            // The component is invalidated on the UI thread because Fill may run away from it.
            // This happens even when Fill returns early or fails.
            AppActivity.RunOnUiThreadHelper.Execute(() => 
            {
                networkDiagramComponent?.Invalidate();
            });
        }

        /// <summary>
        /// Removes rows that hold no visible task and pulls successors of hidden tasks left, next
        /// to the nearest visible ancestor. The stored initial positions are left unchanged.
        /// </summary>
        public void RecalculatePosition()
        {
            // Both arrays are indexed by row, so every InitialPositionY must lie between 0 and
            // Tasks.Count.
            bool[] visibleTaskLines = new bool[Tasks.Count + 1];
            int[] differences = new int[Tasks.Count + 1];
            foreach (NetworkDiagramTask ntask in Tasks)
            {
                ntask.PositionX = ntask.InitialPositionX;
                ntask.PositionY = ntask.InitialPositionY;
            }
            foreach (NetworkDiagramTask ntask in Tasks)
            {
                if (ntask.Visible)
                {
                    visibleTaskLines[ntask.PositionY] = true;
                }
            }
            // differences[i] counts the empty rows from 1 to i. Row 0 is never counted. For
            // example, with 4 tasks and visible rows 0, 2 and 3, differences is 0,1,1,1,1, and a
            // task on row 2 moves up to row 1.
            for (int i = 1; i <= Tasks.Count; i++)
            {
                if (visibleTaskLines[i])
                {
                    differences[i] = differences[i - 1];
                }
                else
                {
                    differences[i] = 1 + differences[i - 1];
                }
            }
            // MaxX and MaxY come from visible tasks only, so a collapsed subtree does not extend
            // the scrollable area.
            networkDiagramComponent.MaxY = 0;
            networkDiagramComponent.MaxX = 0;
            foreach (NetworkDiagramTask ntask in Tasks)
            {
                ntask.PositionY -= differences[ntask.PositionY];
                if (ntask.PositionY > networkDiagramComponent.MaxY && ntask.Visible)
                {
                    networkDiagramComponent.MaxY = ntask.PositionY;
                }
                if (ntask.PositionX > networkDiagramComponent.MaxX && ntask.Visible)
                {
                    networkDiagramComponent.MaxX = ntask.PositionX;
                }
            }
            foreach (Line line in lines)
            {
                // The predecessor is folded away, so the successor is placed one column right of
                // the predecessor's nearest visible ancestor.
                if (!line.first.Visible && line.last.Visible)
                {
                    NetworkDiagramTask visibleF = line.first.VisibleParent;
                    // Reposition one over
                    if (line.last.LinesFromPredecessors.Count > 2)
                    {
                        // move to the right, more than one thing to do
                        float minX = 0;
                        foreach (Line other in line.last.LinesFromPredecessors)
                        {
                            if (other.Visible && other.first.PositionX > minX)
                            {
                                minX = other.first.PositionX;
                            }
                        }
                        line.last.PositionX = (int)Math.Max(visibleF.PositionX + 1, minX + 1);
                    }
                    else
                    {
                        line.last.PositionX = visibleF.PositionX + 1;
                    }
                    MoveSuccessorsLeft(line.last);
                }
            }
        }

        /// <summary>
        /// Pulls the visible successors of nTask as far left as their visible predecessors allow,
        /// then repeats for each successor that moved. Tasks only ever move left, so the recursion
        /// ends.
        /// </summary>
        private void MoveSuccessorsLeft(NetworkDiagramTask nTask)
        {
            foreach (Line line in nTask.LinesToSuccessors)
            {
                bool changed = false;
                if (line.Visible)
                {
                    if (line.last.LinesFromPredecessors.Count > 2)
                    {
                        float minX = 0;
                        foreach (Line other in line.last.LinesFromPredecessors)
                        {
                            if (other.Visible && other.first.PositionX > minX)
                            {
                                minX = other.first.PositionX;
                            }
                        }
                        if (line.last.PositionX > (int)Math.Max(nTask.PositionX + 1, minX + 1))
                        {
                            line.last.PositionX = (int)Math.Max(nTask.PositionX + 1, minX + 1);
                            changed = true;
                        }

                    }
                    else if (line.last.PositionX > nTask.PositionX + 1)
                    {
                        line.last.PositionX = nTask.PositionX + 1;
                        changed = true;
                    }
                    if (changed)
                    {
                        MoveSuccessorsLeft(line.last);
                    }
                }
            }
        }

        /// <summary>
        /// Redraws the diagram.
        /// Since the codeFill method has set the X and Y of each codeNetworkDiagramTask,
        /// and the X and Y have been multiplied be Zoom, the size of the NetworkDiagramTask
        /// blocks will need no further zoom adjustment.
        /// </summary>
        /// <param name="canvas">The canvas.</param>
        /// <param name="Zoom">The Zoom.</param>
        public void Draw(Canvas canvas, float Zoom)
        {
            this.canvas = canvas;
            // PSize is static, so the block size worked out for this zoom is shared by every
            // diagram and by hit testing.
            NetworkDiagramTask.StaticSizePixels(Zoom, PSize);
            Draw(canvas, Zoom, ForPrint);
        }

        /// <summary>
        /// Redraws the diagram.
        /// Since the codeFill method has set the X and Y of each codeNetworkDiagramTask,
        /// and the X and Y have been multiplied be Zoom, the size of the NetworkDiagramTask
        /// blocks will need no further zoom adjustment.
        /// </summary>
        /// <param name="canvas">The canvas.</param>
        /// <param name="zoom">The Zoom.</param>
        /// <param name="IsPrinting">if set to <c>true</c> [is printing].</param>
        public void Draw(Canvas canvas, float zoom, bool IsPrinting)
        {
            if (!IsPrinting)
            {
                // Only the screen is cleared to opaque white. When printing, the page background
                // is kept.
                canvas.DrawARGB(255, 255, 255, 255);
            }
            if (!filled)
            {
                return;
            }; // do not paint if there is not posiiton data
            this.zoom = zoom;

            // Lines are tested in screen coordinates, since their points already include the
            // scroll offset. Blocks are tested against the scroll position in diagram coordinates.
            this.linesVisibleDiagram.Left = 0;
            this.linesVisibleDiagram.Top = 0;
            this.linesVisibleDiagram.Right = this.networkDiagramComponent?.Right ?? canvas.Width;
            this.linesVisibleDiagram.Bottom = this.networkDiagramComponent?.Bottom ?? canvas.Height;

            this.tasksVisibleDiagram.Left = -(this.networkDiagramComponent?.CurrentX ?? 0);
            this.tasksVisibleDiagram.Top = -(this.networkDiagramComponent?.CurrentY ?? 0);
            this.tasksVisibleDiagram.Right = -((this.networkDiagramComponent?.CurrentX ?? 0) - (this.networkDiagramComponent?.Right ?? canvas.Width));
            this.tasksVisibleDiagram.Bottom = -((this.networkDiagramComponent?.CurrentY ?? 0) - (this.networkDiagramComponent?.Bottom ?? canvas.Height)); 

            try
            {
                if (Tasks != null
                       && Tasks.Count >= 1)
                {
                    try
                    {
                        NetworkDiagramTask firstTask = (NetworkDiagramTask)Tasks[0];
                        // FocusedTask is rebuilt from the file's focused task on every draw. When
                        // there is none, the first task is selected.
                        if (MFile.FocusedTask != null)
                        {
                            FocusedTask = new NetworkDiagramTask(MFile.FocusedTask, this.zoom, IsPrinting);
                        }
                        else
                        {
                            firstTask.Selected = true;
                            FocusedTask = firstTask;
                        }
                    }
                    catch (Exception e)
                    {
                        Android.Widget.Toast.MakeText(Android.App.Application.Context, e.Message, Android.Widget.ToastLength.Short).Show();
                    }
                }
                else
                {
                    drawPaint.TextSize = 8;
                }

                localOffset.X = -Offset.X;
                localOffset.Y = -Offset.Y;

                // first draw the lines, so that the lines will be "behind" the blocks
                // This will avoid having problems that are caused when
                // editing the relationship line form setting the x or y of the 
                // bounding blocks where the blocks were drawn first but then the
                // lines are drawn over the blocks.  
                // Draw the lines first.
                try
                {
                    // At zoom 100, the corner cut is 5 pixels and the bend sits 15 pixels right of
                    // the predecessor's right edge.
                    float corner = 0.05f * zoom;
                    float xOffset = zoom * (15 / 100.0f);
                    // Lines and blocks that are visible are gathered first and then drawn on this
                    // thread in a single pass. The gathering lists are cleared after each draw.
                    Parallel.ForEach(lines, new ParallelOptions { MaxDegreeOfParallelism = 1 }, (line) =>
                    {
                        if (line is Line)
                        {
                            Line l = line as Line;
                            if (l.Visible)
                            {
                                l.SetLineCoordinates(zoom, localOffset, corner, xOffset);
                                if (l.WithinCanvas(this.linesVisibleDiagram, l.pts))
                                {
                                    this.visibleLines.Add(line);
                                }
                            }
                        }
                    });
                    foreach (Line line in this.visibleLines)
                    {
                        if (line != null)
                        {
                            // The arrow points normally only when the predecessor's column is left
                            // of the successor's. Otherwise, the marker that shows the order is
                            // broken is drawn.
                            line.Draw(canvas, drawPaint, localOffset, this.zoom, line.first.PositionX < line.last.PositionX);
                        }
                    }
                    this.visibleLines.Clear();
                }
                catch (Exception e)
                {
                    Android.Widget.Toast.MakeText(Android.App.Application.Context, e.Message, Android.Widget.ToastLength.Short).Show();
                }

                // next draw the tasks
                // Draw the Tasks
                try
                {
                    Parallel.ForEach(Tasks, new ParallelOptions { MaxDegreeOfParallelism = 1 }, (ntask) =>
                    {
                        if(ntask is NetworkDiagramTask)
                        { 
                            NetworkDiagramTask task = ntask as NetworkDiagramTask;
                            if (task.Visible && task.WithinCanvas(this.tasksVisibleDiagram, this.zoom))
                            {
                                this.visibleTasks.Add(ntask);
                            }
                        }
                    });
                    foreach (NetworkDiagramTask ntask in this.visibleTasks)
                    {
                        if (ntask != null && ntask.Visible)
                        {
                            ntask.Draw(canvas, drawPaint, localOffset, this.zoom, IsPrinting);
                        }
                    }
                    this.visibleTasks.Clear();
                }
                catch (Exception e)
                {
                    Android.Widget.Toast.MakeText(Android.App.Application.Context, e.Message, Android.Widget.ToastLength.Short).Show();
                }

            }
            catch (Exception e)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, e.Message, Android.Widget.ToastLength.Short).Show();
            }
        }

        Point pOffset = new Point(0, 0);
        float pPositionX;
        float pPositionY;
        RectF blockRectangle_plusMinusSign = new RectF();
        RectF containedRect = new RectF();
        RectF linesVisibleDiagram = new RectF();
        RectF tasksVisibleDiagram = new RectF();
        Size sizeBlocks = new Size();

        /// <summary>
        /// Accounts for Offset, then for each Task determines
        /// if the present X,Y is within the bounds of the rectangle of the block.
        /// Returns the codeNetworkDiagramTask whose boundary contains the X,Y
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public NetworkDiagramTask IsOverTask(float x, float y)
        {
            // Offset is negated the same way as in Draw, so hit tests match what was drawn.
            pOffset.X = -Offset.X;
            pOffset.Y = -Offset.Y;
            var tasks = this.Tasks;

            foreach (NetworkDiagramTask ntask in tasks) 
            {
                if (ntask.Visible)
                {
                    ntask.PositionPixels(pOffset, zoom, ref pPositionX, ref pPositionY, PSize);
                    blockRectangle_plusMinusSign.Left = pPositionX;
                    blockRectangle_plusMinusSign.Top = pPositionY;
                    blockRectangle_plusMinusSign.Right = pPositionX + PSize.Width;
                    blockRectangle_plusMinusSign.Bottom = pPositionY + PSize.Height;
                    // The tap is a zero-size rectangle, so the test is whether the block contains
                    // the tapped point.
                    containedRect.Left = x;
                    containedRect.Top = y;
                    containedRect.Right = x;
                    containedRect.Bottom = y;
                    if (blockRectangle_plusMinusSign.Contains(containedRect))
                    {
                        foreach (NetworkDiagramTask ptask in Tasks)
                        {
                            ptask.Selected = false;
                        }
                        ntask.Selected = true;
                        FocusedTask = ntask;
                        MFile.FocusedTask = FocusedTask.MppTask;
                        AppActivity.appActivity.SelectedTaskOrResource = ntask.MppTask;
                        networkDiagramComponent?.Invalidate();
                        return ntask;
                    }
                    // check for expander changes
                    blockRectangle_plusMinusSign.Left = pPositionX + PSize.Width * 0.1f;
                    blockRectangle_plusMinusSign.Top = pPositionY - 0.15f * zoom;
                    blockRectangle_plusMinusSign.Right = pPositionX + PSize.Width * 0.1f + 0.12f * zoom;
                    blockRectangle_plusMinusSign.Bottom = pPositionY - 0.03f * zoom;

                    if (blockRectangle_plusMinusSign.Contains(containedRect))
                    {
                        foreach (NetworkDiagramTask ptask in Tasks)
                        {
                            ptask.Selected = false;
                        }
                        ntask.Selected = true;
                        FocusedTask = ntask;
                        MFile.FocusedTask = FocusedTask.MppTask;
                        AppActivity.appActivity.SelectedTaskOrResource = ntask.MppTask;
                        if (ntask.MppTask.Collapsed)
                        {
                            ExpandTask();
                        }
                        else
                        {
                            CollapseTask();
                        }
                        // A tap on the marker folds or unfolds the task and selects it. It returns
                        // null, so the caller does not treat it as a tap on the block.
                        return null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Marks last Focused Task as expanded and recalculates task positions.
        /// </summary>
        /// <see cref="RecalculatePosition"/>
        public void ExpandTask()
        {
            FocusedTask.MppTask.Collapsed = false;
            RecalculatePosition();
            networkDiagramComponent?.Invalidate();
        }

        /// <summary>
        /// Marks the last Focused Task as collapsed and recalculates task positions.
        /// </summary>
        /// <see cref="RecalculatePosition"/>
        public void CollapseTask()
        {
            FocusedTask.MppTask.Collapsed = true;
            RecalculatePosition();
            networkDiagramComponent?.Invalidate();
        }

        /// <summary>
        /// Collapses tasks to the given level and recalculate the position of tasks.
        /// </summary>
        /// <param name="level">The level.</param>
        public void ShowLevel(int level)
        {
            foreach (NetworkDiagramTask ntask in Tasks)
            {
                // Tasks above the given outline level are unfolded and the rest are folded, so
                // level 1 shows only top-level tasks.
                if (ntask.MppTask.OutlineLevel < level)
                {
                    ntask.MppTask.Collapsed = false;
                }
                else
                {
                    ntask.MppTask.Collapsed = true;
                }
            }
            RecalculatePosition();
            // The component is asked to redraw.
            networkDiagramComponent?.Invalidate();
        }

        /// <summary>
        /// Expand all the tasks and recalculate the position of tasks.
        /// </summary>
        public void ExpandAll()
        {
            foreach (NetworkDiagramTask ntask in Tasks)
            {
                ntask.MppTask.Collapsed = false;
            }
            RecalculatePosition();
            networkDiagramComponent?.Invalidate();
        }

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
            // The canvas kept from Draw is disposed here.
            if (canvas != null)
            {
                this.canvas.Dispose();
                this.canvas = null;
            }
        }

        private ArrayList lines = new ArrayList();
        private ArrayList visibleLines = new ArrayList();
        private ArrayList visibleTasks = new ArrayList();

        private Paint drawPaint = new Paint(PaintFlags.AntiAlias);

        /// <summary>
        /// This class wraps the width and height used for a block of NetworkDiagramTasks
        /// </summary>
        public class Size : MarshalByRefObject, ValdeTra.Support.Collections.ICloneable, IDisposable
        {
            public float Width;
            public float Height;

            public Size(float width = (float)0, float height = (float)0)
            {
                this.Height = height;
                this.Width = width;
            }


            public object Clone()
            {
                return this;
            }

            public void Dispose()
            {
            }
        }

        Point localOffset = new Point(0, 0);

        public class Pen : MarshalByRefObject, ValdeTra.Support.Collections.ICloneable, IDisposable
        {
            public Color Color;
            public float Width;

            public Pen(Color color, float width = 0)
            {
                this.Color = color;
                this.Width = width;
            }

            public Pen(Pen pen)
            {
                this.Color = pen.Color;
                this.Width = pen.Width;
            }

            public object Clone()
            {
                return this;
            }

            public void Dispose()
            {
            }
        }

        // used to keep track of the lines between tasks
        /// <summary>
        /// A wrapper class for information that is accumulated during examination
        /// of task predecessors and successors which contains the starting and ending
        /// blocks, the points of the line, critical path designation and others.
        /// </summary>
        public class Line
        {
            public NetworkDiagramTask first;  // predecessor
            public NetworkDiagramTask last;   // successor
            public Point_F[] pts;  // line drawing compution 
            public float p1X;    // positions in the calculattion 
            public float p1Y;   // of the lines points
            public float p2X;
            public float p2Y;
            public Point_F p1;
            public Point_F p2;
            public Point_F p12;
            public Point_F p13;
            public Point_F p22;
            public Point_F p23;

            public bool Visible
            {
                get
                {
                    return first.Visible && last.Visible;
                }
            }

            Point_F p24 = new Point_F(0, 0);
            Point_F p25 = new Point_F(0, 0);
            Android.Graphics.Path triangle = new Android.Graphics.Path();
            Point_F[] trianglePoints = new Point_F[3];
            Point_F point = new Point_F(0, 0);

            /// <summary>
            /// Sets up this linked list of blocks, tasks, from predecessor to successor
            /// </summary>
            /// <param name="first"></param>
            /// <param name="last"></param>
            public Line(NetworkDiagramTask first, NetworkDiagramTask last)
            {
                this.first = first;
                this.last = last;
                // A line registers itself with both of its tasks. The folding logic walks these
                // lists, so creating a Line has side effects even if the object is discarded.
                last.LinesFromPredecessors.Add(this);
                first.LinesToSuccessors.Add(this);
                
                this.pts = new Point_F[6];
                p1 = new Point_F();
                p12 = new Point_F();
                p13 = new Point_F();
                p2 = new Point_F();
                p22 = new Point_F();
                p23 = new Point_F();
            }

            Android.Graphics.Path relRegion = new Android.Graphics.Path();

            /// <summary>
            /// Draws a line.
            /// </summary>
            /// <example>
            /// 
            ///  /------
            ///        ------------
            ///                   -------
            /// </example>
            /*
                      * Draws the line through the points computed by SetLineCoordinates,
                      * followed by an arrow head at the successor. When the successor lies
                      * to the left of the predecessor, an open arrow is drawn to the right
                      * of the successor to signify the violation.
            */
            public void Draw(Canvas canvas, Paint paint, Point offset, float Zoom, bool NormalDirection)
            {
                try
                {
                    Pen pen = ((Pen)NetworkDiagramTask.Shapes[(int)this.first.TaskType].ForePen.Clone());
                    // && binds tighter than ||, so the critical pen is kept only when both ends
                    // are critical types. Otherwise the pen from shape 1 is used.
                    if (this.first.TaskType != TaskType.Critical
                        && this.first.TaskType != TaskType.CriticalMilestone
                        && this.first.TaskType != TaskType.CriticalSummary
                        || this.last.TaskType != TaskType.Critical
                        && this.last.TaskType != TaskType.CriticalMilestone
                        && this.last.TaskType != TaskType.CriticalSummary)
                    {
                        pen = ((Pen)NetworkDiagramTask.Shapes[1].ForePen.Clone());
                    }
                    // The width scales with zoom as a percentage but never drops below 1 pixel.
                    pen.Width = Math.Max(1, pen.Width * Zoom * 0.01f);
                    // A line is skipped when the successor has no predecessors, or when the
                    // predecessor found does not list the successor back as a successor.
                    if (this.last.MppTask.Predecessors.Count == 0)
                    {
                        return;
                    }
                    if (last.MppTask.Predecessors[last.MppTask.Predecessors.Count - 1].RelTask.Successors.RelationForTask(last.MppTask) == null)
                    {
                        return;
                    }
                    // The path follows the six points from SetLineCoordinates: predecessor, bend,
                    // corner, corner, bend, successor.
                    relRegion.Reset();
                    relRegion.MoveTo(pts[0].X, pts[0].Y);

                    for (int i = 1; i < this.pts.Length; i++)
                    {
                        relRegion.LineTo(pts[i].X, pts[i].Y);
                    }
                    paint.SetStyle(Paint.Style.Stroke);
                    paint.Color = (pen.Color);
                    canvas.DrawPath(relRegion, paint);

                    // draw the arrow
                    float w = Math.Max(2, Zoom * 0.1f);
                    float h = w * 0.8f;
                    float height = Math.Max(2, h);
                    if (NormalDirection)
                    {
                        // The filled arrow's tip touches the successor's left-middle point and its
                        // base lies to the left of that point.
                        this.p24.X = this.p2X - w;
                        this.p24.Y = this.p2Y - height;
                        this.p25.X = this.p2X - w;
                        this.p25.Y = this.p2Y + height;

                        this.trianglePoints[0] = this.p2;
                        this.trianglePoints[1] = this.p24;
                        this.trianglePoints[2] = this.p25;

                        this.triangle.Reset();

                        this.triangle.MoveTo(this.p2X, this.p2Y);
                        for (var x = 1; x < trianglePoints.Length; x++)
                        {
                            this.triangle.LineTo(this.trianglePoints[x].X, this.trianglePoints[x].Y);
                        }
                        this.triangle.LineTo(this.trianglePoints[0].X, this.trianglePoints[0].Y);

                        paint.SetStyle(Paint.Style.Fill);
                        canvas.DrawPath(this.triangle, paint);
                        paint.SetStyle(Paint.Style.Stroke);
                        canvas.DrawPath(this.triangle, paint);
                    }
                    else
                    {
                        // draw a triangle arrow to signify violation
                        var xped = this.p2X + w + 2.5f * Zoom;
                        this.p24.X = xped;
                        this.p24.Y = this.p2Y - height;
                        this.p25.X = xped;
                        this.p25.Y = this.p2Y + height;
                        this.point.X = xped;
                        this.point.Y = this.p2Y;

                        this.trianglePoints[0] = this.point;
                        this.trianglePoints[1] = this.p24;
                        this.trianglePoints[2] = this.p25;

                        this.triangle.Reset();
                        this.triangle.MoveTo(this.point.X, this.point.Y);
                        for (var x = 1; x < trianglePoints.Length; x++)
                        {
                            this.triangle.LineTo(this.trianglePoints[x].X, this.trianglePoints[x].Y);
                        }
                        canvas.DrawPath(this.triangle, paint);
                    }
                }
                catch (Exception e)
                {
                    Android.Widget.Toast.MakeText(Android.App.Application.Context, e.Message, Android.Widget.ToastLength.Short).Show();
                }
            }

            /// <summary>
            /// Determines whether any segment of the line intersects the visible rectangle
            /// </summary>
            /// <param name="visibleDiagram"></param>
            /// <param name="linePoints"></param>
            /// <returns>True if a segment is within bounds</returns>
            public bool WithinCanvas(RectF visibleDiagram, Line.Point_F[] linePoints)
            {
                // Only the segments between adjacent points are tested. A line with fewer than two
                // points is never visible.
                for (var i = 0; i < linePoints.Length - 1; i++)
                {
                    if (visibleDiagram.Intersects(linePoints[i].X,
                        linePoints[i].Y,
                        linePoints[i + 1].X,
                        linePoints[i + 1].Y))
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Position of middle of side of block with an offset in X, zoomed.
            /// </summary>
            /// <param name="zoom"></param>
            /// <param name="offset"></param>
            /// <param name="corner"></param>
            /// <param name="xOffset"></param>
            public void SetLineCoordinates(float zoom, Point offset, float corner, float xOffset)
            {
                first.PositionPixels(offset, zoom, ref p1X, ref p1Y, PSize);
                last.PositionPixels(offset, zoom, ref p2X, ref p2Y, PSize);

                // p1 first takes the predecessor's right-middle point, so p12 can be placed
                // xOffset beyond the right edge. p1 is then moved back half a block width, so the
                // drawn line starts inside the block.
                p1X += (float)NetworkDiagram.PSize.Width;
                p1Y += (float)NetworkDiagram.PSize.Height * 0.5f;
                p2Y += (float)NetworkDiagram.PSize.Height * 0.5f;

                this.p12.X = p1X; this.p12.Y = p1Y;
                // Example at zoom 100 with a 100 by 50 block at 0,0: p1 is at 50,25 and p12 at
                // 110,25.
                p12.X += xOffset; p1X += -(float)NetworkDiagram.PSize.Width * 0.5f;

                this.p13.X = p12.X; this.p13.Y = p12.Y;

                this.p12.X += -corner;

                // On the same row the sign is zero, so the corner points coincide and the line
                // runs straight.
                var corner_sign = (float)Math.Sign(p2Y - p1Y) * corner;

                this.p13.Y += corner_sign;

                // p22 and p23 round the second corner and lead horizontally into the successor's
                // left-middle point, p2.
                this.p22.X = this.p13.X; this.p22.Y = p2Y;


                this.p23.X = p22.X;
                this.p23.Y = p22.Y;

                this.p22.Y += -corner_sign;

                this.p23.X += corner;


                this.p1.X = p1X;
                this.p1.Y = p1Y;
                this.p2.X = p2X;
                this.p2.Y = p2Y;

                // The point structs are copied by value, so pts holds a snapshot of this call's
                // values.
                this.pts[0] = p1;
                this.pts[1] = p12;
                this.pts[2] = p13;
                this.pts[3] = p22;
                this.pts[4] = p23;
                this.pts[5] = p2;
            }

            public struct Point_F
            {
                public float X;
                public float Y;

                public Point_F(float x, float y)
                {
                    this.X = x;
                    this.Y = y;
                }
            }
        }
    }
}
