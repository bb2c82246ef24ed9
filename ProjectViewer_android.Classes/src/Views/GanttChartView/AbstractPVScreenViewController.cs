/*
 * Base RelativeLayout for pinch-zoomable project screens. It takes two-finger gestures away from
 * its children and turns them into a scale that subclasses apply through SetScaleScreen and
 * ResizeAndInvalidateScreen. OnInterceptTouchEvent records the first and second finger positions
 * and claims only move events during a two-finger gesture, so one-finger drags still reach the
 * child views. On API level 16 and below, OnTouchEvent computes the pinch ratio by hand from those
 * stored positions; on newer levels it forwards to ScaleGestureDetector, which a subclass must
 * assign before touches arrive. DispatchDraw forces a resize on the first two draws after
 * Invalidated is reset to 0.
 */
using System;

using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Graphics;

using AndroidX.Core.Content;


using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.AndroidHelper;
using System.Linq;
using Android.OS;

namespace ProjectViewer_android.Classes.Views.GanttChartView
{
    public abstract class AbstractPVScreenViewController : RelativeLayout
    {
        public string viewName;
        public bool prefersLandscapePrinting;

        private static int NONE = 0;
        private static int DRAG = 1;
        private static int ZOOM = 2;

        /// <summary>
        /// Set to DRAG on the first finger and to ZOOM once a second finger lands, then back to
        /// NONE when any finger lifts.
        /// </summary>
        private int mode = NONE;

        public float ScaleFactor { get; set; }
        public float MaxScale { get; set; }

        /// <summary>
        /// Draw counter read by DispatchDraw; resetting it to 0 makes the next two draws resize the
        /// screen again.
        /// </summary>
        public int Invalidated { get; set; }

        /// <summary>
        /// Last known positions of the first and second fingers; OnInterceptTouchEvent seeds them
        /// and the manual pinch path overwrites them on each counted move.
        /// </summary>
        private float p1X, p1Y, p2X, p2Y;
        private float pXOldDistance, pYOldDistance;
        private float pXNewDistance, pYNewDistance;

        /// <summary>
        /// Move events to ignore at the start of a manual pinch; both counters are cleared on Up.
        /// </summary>
        private int skipScale = 0;
        private int skipFirstZoom = 0;

        public abstract void PopulateView();
        public abstract void ResizeAndInvalidateScreen();
        public abstract void SetScaleScreen(float scale);

        public Android.Views.ScaleGestureDetector ScaleGestureDetector { get; set; }

        public AbstractPVScreenViewController(Context context) : this(context, null)
        {
        }

        public AbstractPVScreenViewController(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public AbstractPVScreenViewController(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected AbstractPVScreenViewController(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            switch (ev.Action & MotionEventActions.Mask)
            {
                case MotionEventActions.Down:
                    mode = DRAG;
                    p1X = ev.GetX(0);
                    p1Y = ev.GetY(0); break;
                case MotionEventActions.PointerDown:
                    mode = ZOOM;
                    p2X = ev.GetX(1);
                    p2Y = ev.GetY(1); break;
                case MotionEventActions.PointerUp:
                case MotionEventActions.Up:
                    mode = NONE; break;
                // Returning true here hands the rest of a pinch to OnTouchEvent instead of the
                // children.
                case MotionEventActions.Move:
                    if (mode == ZOOM)
                        return true; break;
            }
            return false;
        }

        public override bool OnTouchEvent(MotionEvent ev)
        {
            if ((int)Android.OS.Build.VERSION.SdkInt <= 16)
            {
                switch (ev.Action & MotionEventActions.Mask)
                {
                    case MotionEventActions.Up:
                        skipScale = 0;
                        skipFirstZoom = 0;
                        break;
                    case MotionEventActions.Move:
                        // The first two move events are ignored, because skipScale values 0 and 1
                        // fail the test; from the third on, each event with two fingers is
                        // measured.
                        if (skipScale++ >= 2)
                            if (ev.PointerCount == 2)
                            {
                                // Old spans come from the previously stored positions and new
                                // spans from this event, so each ratio compares consecutive
                                // samples.
                                pXOldDistance = Math.Abs(p1X - p2X);
                                pYOldDistance = Math.Abs(p1Y - p2Y);
                                p1X = ev.GetX(0);
                                p1Y = ev.GetY(0);
                                p2X = ev.GetX(1);
                                p2Y = ev.GetY(1);
                                pXNewDistance = Math.Abs(p1X - p2X);
                                pYNewDistance = Math.Abs(p1Y - p2Y);

                                // The first measured pair is skipped, since its old positions may
                                // still be the ones stored when the fingers went down.
                                if (skipFirstZoom++ >= 1)
                                {
                                    float koefX;
                                    // A ratio is NaN when its axis span was 0 and still is (0/0),
                                    // for example with fingers level in Y; that axis is then
                                    // ignored, and otherwise the larger of the two ratios is used.
                                    if (float.IsNaN(pYNewDistance / pYOldDistance))
                                        koefX = pXNewDistance / pXOldDistance;
                                    else
                                        if (float.IsNaN(pXNewDistance / pXOldDistance))
                                        koefX = pYNewDistance / pYOldDistance;
                                    else
                                        koefX = Math.Max(pXNewDistance / pXOldDistance, pYNewDistance / pYOldDistance);

                                    // Large jumps are rejected: a span going from 100 to 120 px
                                    // gives 1.2 and passes, while 1.6 fails because |1 - 1.6| =
                                    // 0.6 > 0.5.
                                    if (Math.Abs(1.0f - koefX) <= 0.5f)
                                    {
                                        // The scale is then kept within 0.5 to 2; for example 1.8
                                        // times 1.2 gives 2.16, which is clamped to 2.
                                        ScaleFactor *= koefX;
                                        if (ScaleFactor > 2)
                                            ScaleFactor = 2;
                                        if (ScaleFactor < 0.5f)
                                            ScaleFactor = 0.5f;
                                        // Stored globally so a later Init computes MaxScale from
                                        // this zoom.
                                        AppActivity.zoomScale = ScaleFactor;
                                        // Pixel scale: with density 2, ScaleFactor 1.2 and
                                        // normalizedScale 1 this gives 2.4.
                                        MaxScale = AppActivity.appActivity.Resources.DisplayMetrics.Density * (ScaleFactor) * AppActivity.normalizedScale;

                                        SetScaleScreen(MaxScale);
                                        ResizeAndInvalidateScreen();
                                    }
                                }
                            }

                        break;
                };
            }
            else
                ScaleGestureDetector.OnTouchEvent(ev);

            // The event is reported as handled in every case, so the rest of the gesture keeps
            // arriving here.
            return true;
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            // Post-increment: counts 0 and 1 trigger a resize, so layout is redone on the first
            // two draws after a reset.
            if (Invalidated++ < 2)
                ResizeAndInvalidateScreen();

            base.DispatchDraw(canvas);
        }

        public BannerView Banner { get; set; }
    }
}
