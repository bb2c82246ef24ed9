/*
 * A custom Android view that shows a network diagram of the loaded project file and lets the user
 * pan, pinch-zoom, tap and double-tap it. All five constructors call Init. When a project file is
 * loaded, Init builds the scale and gesture detectors, wires the tap handlers and creates the
 * diagram. OnTouchEvent passes each event to both detectors, then follows one active pointer to
 * pan: it adds to CurrentX/CurrentY, clamps them, pushes the offset into the diagram and
 * invalidates so OnDraw repaints at the current Zoom. A pinch changes scaleFactor, which sets Zoom
 * and regenerates the shared task text paint.
 */
using System;
using System.Runtime;
using Android.Content;
using Android.Gestures;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using ProjectViewer_android.Classes.Dialogs;
using Exception = System.Exception;
using Math = System.Math;
using Point = Android.Graphics.Point;
using Rect = Android.Graphics.Rect;


namespace ProjectViewer_android
{
    public class NetworkDiagramComponent : View
    {
        /// <summary>
        /// Marks that no pointer is being tracked; it is restored on Up and Cancel.
        /// </summary>
        private static readonly int invalidPointerId = -1;

        //============================== Variables ==============================
        private Context mContext;

        private NetworkDiagram networkDiagram;

        private ScaleGestureDetector scaleGestureDetector;
        private GestureDetector gestureDetector;

        /// <summary>
        /// Pointer id whose movement drives panning; it is looked up by id because a pointer's
        /// index can change while other fingers go down or up.
        /// </summary>
        private int activePointerId = invalidPointerId;
        /// <summary>
        /// Kept between 0.25 and 2.0 by OnScale; Zoom is this value times 100.
        /// </summary>
        private float scaleFactor = 1.0f;
        private float lastTouchX;
        private float lastTouchY;
        /// <summary>
        /// Becomes true once a single move step exceeds 5 pixels on either axis.
        /// </summary>
        private bool scrolled = false;

        public int MaxX { get; set; }
        public int MaxY { get; set; }

        /// <summary>
        /// Pan offset in view pixels. OnTouchEvent keeps it at or below 0, so the content can only
        /// shift left or up from its origin.
        /// </summary>
        public float CurrentX { get; set; } = 0;
        public float CurrentY { get; set; } = 0;
        public bool ForPrint { get; }

        /// <summary>
        /// Zoom is a percentage built from the shared AppActivity.zoomScale; for example, a
        /// zoomScale of 0.5 gives 50.
        /// </summary>
        public float Zoom { get; set; } = AppActivity.zoomScale * 100;

        /// <summary>
        /// Sets ForPrint before Init because DrawNetworkDiagram passes it to the NetworkDiagram it
        /// builds; the other constructors leave it false.
        /// </summary>
        public NetworkDiagramComponent(Context context, bool forPrint) : base(context)
        {
            ForPrint = forPrint;
            this.Init(base.Context);
        }

        public NetworkDiagramComponent(Context context) : base(context, null, 0)
        {
            this.Init(context);
        }

        public NetworkDiagramComponent(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.Init(context);
        }

        public NetworkDiagramComponent(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            this.Init(context);
        }

        private class MyScaleListener : ScaleGestureDetector.SimpleOnScaleGestureListener
        {
            private readonly NetworkDiagramComponent diagram;

            public MyScaleListener(NetworkDiagramComponent view)
            {
                this.diagram = view;
            }

            public override bool OnScale(ScaleGestureDetector detector)
            {
                // Scales grow multiplicatively. For example, 1.8 × 1.2 = 2.16, which the check
                // below clamps to 2.0.
                this.diagram.scaleFactor *= detector.ScaleFactor;
                AppActivity.zoomScale = this.diagram.scaleFactor;

                if (this.diagram.scaleFactor > 2.0)
                    this.diagram.scaleFactor = 2.0f;

                if (this.diagram.scaleFactor < 0.25)
                    this.diagram.scaleFactor = 0.25f;

                // Converts the clamped factor into Zoom and rebuilds the text paint, then requests
                // a repaint.
                this.diagram.ChangeZoom(this.diagram.scaleFactor);
                this.diagram.Invalidate();

                return true;
            }
        }

        private class GestureListener : GestureDetector.SimpleOnGestureListener
        {
            /// <summary>
            /// Each callback reports the event as consumed. Tap handling itself lives in the
            /// handlers subscribed in Init.
            /// </summary>
            public override bool OnDown(MotionEvent e)
            {
                return true;
            }

            public override bool OnSingleTapConfirmed(MotionEvent e)
            {
                return true;
            }

            public override bool OnDoubleTap(MotionEvent e)
            {
                return true;
            }
        }

        public NetworkDiagramComponent(IntPtr a, JniHandleOwnership b) : base(a, b)
        {
            this.Init(Android.App.Application.Context);
        }

        protected override void Dispose(bool disposing)
        {
            // TextPaint is static on NetworkDiagramTask, so clearing it here affects every diagram
            // task until GenerateTextPaint runs again.
            NetworkDiagramTask.TextPaint = null;
            if (this.networkDiagram != null)
            {
                this.networkDiagram.Dispose();
                this.networkDiagram = null;
            }

            base.Dispose(disposing);
        }

        public override bool OnTouchEvent(MotionEvent ev)
        {
            // Both detectors see every event before the manual pan logic. The scale detector's
            // IsInProgress state then decides below whether a move pans.
            this.scaleGestureDetector.OnTouchEvent(ev);
            this.gestureDetector.OnTouchEvent(ev);

            // Masking strips the pointer-index bits so that multi-touch actions match the plain
            // cases.
            var action = ev.Action & MotionEventActions.Mask;

            switch (action)
            {
                case MotionEventActions.Down:
                    {
                        this.lastTouchX = ev.GetX();
                        this.lastTouchY = ev.GetY();
                        this.activePointerId = ev.GetPointerId(0);
                        break;
                    }
                case MotionEventActions.Move:
                    {
                        // Reads the tracked pointer rather than index 0, so the pan does not jump
                        // when a second finger touches down.
                        var pointerIndex = ev.FindPointerIndex(this.activePointerId);
                        var x = ev.GetX(pointerIndex);
                        var y = ev.GetY(pointerIndex);

                        // Panning is suppressed during a pinch, but lastTouch is still updated
                        // below, so the next pan starts from the finger's current position.
                        if (!this.scaleGestureDetector.IsInProgress)
                        {
                            var dx = x - this.lastTouchX;
                            var dy = y - this.lastTouchY;

                            this.CurrentX += dx;
                            this.CurrentY += dy;

                            // The lower bound estimates content size from MaxX and MaxY at the
                            // current Zoom. For example, MaxX 9, Zoom 100 and Width 1000 give -(10
                            // × 3.5 × 100) + 1000 = -2500, so CurrentX stays in [-2500, 0].
                            var endPointX = -((this.MaxX + 1) * 3.5f * this.Zoom) + this.Width;
                            var endPointY = -((this.MaxY + 1) * 1.008f * this.Zoom) + this.Height;

                            if (this.CurrentX < endPointX)
                                this.CurrentX = endPointX;

                            if (this.CurrentY < endPointY)
                                this.CurrentY = endPointY;

                            // The upper clamps run after the lower ones. When the content is
                            // smaller than the view, the lower bound is positive and this resets
                            // the offset to 0.
                            if (this.CurrentX > 0)
                                this.CurrentX = 0;

                            if (this.CurrentY > 0)
                                this.CurrentY = 0;

                            // Every move pushes the new offset to the diagram and redraws, but
                            // moves of 5 pixels or less do not mark a scroll. This keeps a shaky
                            // tap from counting as a scroll.
                            this.ChangeOffset(-(int)this.CurrentX, -(int)this.CurrentY);
                            this.Invalidate();
                            if (Math.Abs(dx) > 5.0 || Math.Abs(dy) > 5.0)
                            {
                                this.scrolled = true;
                            }

                            if (!this.gestureDetector.OnTouchEvent(ev) && this.scrolled)
                            {
                                this.Invalidate();
                            }
                        }

                        // Saves the position that the next Move measures its delta from.
                        this.lastTouchX = x;
                        this.lastTouchY = y;
                        break;
                    }
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    {
                        this.activePointerId = invalidPointerId;
                        break;
                    }
                case MotionEventActions.PointerUp:
                    {
                        // The lifted pointer's index sits in the action's upper bits; masking and
                        // shifting extract it.
                        var pointerIndex = ((int)ev.Action & (int)MotionEventActions.PointerIdMask) >>
                                           (int)MotionEventActions.PointerIndexShift;
                        var pointerId = ev.GetPointerId(pointerIndex);
                        if (pointerId == this.activePointerId)
                        {
                            // When the tracked finger lifts, tracking moves to the other of the
                            // first two pointers. lastTouch is reset so the next delta comes from
                            // that finger.
                            var newPointerIndex = pointerIndex == 0 ? 1 : 0;
                            this.lastTouchX = ev.GetX(newPointerIndex);
                            this.lastTouchY = ev.GetY(newPointerIndex);
                            this.activePointerId = ev.GetPointerId(newPointerIndex);
                        }

                        break;
                    }
            }

            return true;
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (this.networkDiagram != null)
            {
                // The diagram is null when Init returned early for lack of a project file, and
                // then nothing is drawn.
                this.networkDiagram.Draw(canvas, this.Zoom);
            }

            base.OnDraw(canvas);
        }

        private void Init(Context context)
        {
            // Without a project file, the detectors, context and diagram fields all stay null.
            if (AppActivity.MPPFile is null)
            {
                return;
            }

            this.mContext = context;

            this.scaleGestureDetector = new ScaleGestureDetector(context, new MyScaleListener(this));
            this.gestureDetector = new GestureDetector(context, new GestureListener());

            this.gestureDetector.SingleTapConfirmed += (sender, e) =>
            {
                this.SelectTask(e.Event.GetX(), e.Event.GetY());
            };

            this.gestureDetector.DoubleTap += (sender, e) =>
            {
                // A double tap does nothing unless AppActivity allows an info dialog to open.
                if (!AppActivity.CanOpenInfoDialog()) return;
                try
                {
                    var selectedTask = this.networkDiagram.IsOverTask(e.Event.GetX(), e.Event.GetY());
                    if (selectedTask is null)
                        return;

                    try
                    {
                        // The recurring dialog is shown only when Recurring is true and
                        // RecurringTask is set; any other case gets the normal task dialog.
                        if (selectedTask.MppTask.Recurring is null || !((bool)selectedTask.MppTask.Recurring) ||
                            selectedTask.MppTask.RecurringTask is null)
                        {
                            var infoDialog = new TaskInfoDialog(AppActivity.GetActivity(), selectedTask.MppTask, 1, false);
                            infoDialog.Show(AppActivity.GetActivity().FragmentManager, "TaskInfo Dialog");
                        }
                        else
                        {
                            var infoDialog = new RecurringTaskInfoDialog(selectedTask.MppTask);
                            infoDialog.Show(AppActivity.GetActivity().FragmentManager, "Recurring Task Information Dialog");
                        }
                    }
                    catch (Exception ex)
                    {
                        // A dialog failure is shown as a short toast, while failures in the hit
                        // test are swallowed by the outer catch.
                        Toast.MakeText(Android.App.Application.Context, ex.Message, ToastLength.Short).Show();
                    }
                }
                catch (Exception)
                {
                    //ignored
                }
            };

            this.DrawNetworkDiagram();
        }

        private void DrawNetworkDiagram()
        {
            // Copies the current pan into the new diagram's offset so that it starts at the same
            // position.
            this.networkDiagram = new NetworkDiagram(this, this.mContext, AppActivity.MPPFile, this.ForPrint);
            this.networkDiagram.Offset.X = (int)this.CurrentX;
            this.networkDiagram.Offset.Y = (int)this.CurrentY;
        }

        private void ChangeZoom(float scaleFactor)
        {
            // For example, a scale of 1.5 gives Zoom 150, and the task text paint is regenerated
            // at that size.
            this.Zoom = scaleFactor * 100;
            NetworkDiagramTask.GenerateTextPaint(this.Zoom);
        }

        private void ChangeOffset(int v1, int v2)
        {
            // The arguments are not read; the offset comes from CurrentX/CurrentY, negated. For
            // example, CurrentX -300 gives Offset.X 300.
            this.networkDiagram.Offset.X = -(int)this.CurrentX;
            this.networkDiagram.Offset.Y = -(int)this.CurrentY;
        }

        private void DoubleTap(float lastTouchX, float lastTouchY)
        {
        }

        private void SelectTask(float x, float y)
        {
            try
            {
                // Hit-tests in view coordinates. When the tap misses every task, the result is
                // null and the selection stays unchanged.
                NetworkDiagramTask selectedTask = this.networkDiagram.IsOverTask(x, y);
                if (selectedTask != null)
                {
                    // Clears every task's flag so that exactly one task is selected. The focused
                    // task is then mirrored into the file model as its MppTask.
                    foreach (NetworkDiagramTask task in this.networkDiagram.Tasks)
                    {
                        task.Selected = false;
                    }

                    selectedTask.Selected = true;
                    this.networkDiagram.FocusedTask = selectedTask;
                    this.networkDiagram.MFile.FocusedTask =
                        this.networkDiagram.FocusedTask.MppTask;
                    this.Invalidate();
                }
            }
            catch (Exception)
            {
                //ignored
            }
        }
    }
}
