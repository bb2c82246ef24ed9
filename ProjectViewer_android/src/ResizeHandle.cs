/*
 * An image view that works as a horizontal drag handle. On touch-down it records the finger's raw
 * X and its own current left margin. Each move sets the left margin to that starting margin plus
 * the finger's travel, clamps it between a lower and an upper bound, and asks the parent to lay
 * out again. Listeners get the starting X, then the running offset while dragging, then the final
 * offset on release. When set, LeftMargin and ParentWidth replace the default bounds: half the
 * handle hanging past the left edge, and the parent's measured width.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Content.Res;

namespace ProjectViewer_android
{
    public class ResizeHandle : ImageView
    {
        /// <summary>
        /// int.MinValue means the bound is unset; any other value becomes the smallest allowed left
        /// margin.
        /// </summary>
        public int LeftMargin { get; set; } = int.MinValue;
        public int ParentWidth { get; set; } = int.MinValue;

        public event EventHandler<int> dragged;
        public event EventHandler<int> GestureBegin;
        public event EventHandler<int> GestureEnd;

        private int mx;
        private int sx;


        public ResizeHandle(Context context) : base(context)
        {
            Initialize();
        }

        public ResizeHandle(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public ResizeHandle(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            SetImageResource(Resource.Drawable.resizevertical);
            // The touch code casts LayoutParameters to MarginLayoutParams, so margin-capable
            // params must be set here.
            Android.Views.ViewGroup.MarginLayoutParams p = new Android.Views.ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

            LayoutParameters = p;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            int x = (int)e.RawX;
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    // Keeps the parent from taking over the drag, for example as a scroll, until
                    // Up or Cancel releases it.
                    Parent.RequestDisallowInterceptTouchEvent(true);
                    mx = (int)e.RawX;
                    sx = (LayoutParameters as ViewGroup.MarginLayoutParams).LeftMargin;
                    this.GestureBegin?.Invoke(this, (int)e.RawX);
                    break;
                case MotionEventActions.Move:
                    x = (int)e.RawX;
                    // For example, a starting margin of 100 with the finger moving from 300 to 340
                    // gives newx 140 before clamping.
                    int newx = sx + x - mx;
                    if (LeftMargin == int.MinValue)
                    {
                        if (newx < -Width / 2)
                        {
                            newx = -Width / 2;
                        }
                    }
                    else
                    {
                        if (newx < LeftMargin)
                        {
                            newx = LeftMargin;
                        }
                    }
                    if (ParentWidth == int.MinValue)
                    {
                        if (newx > (Parent as ViewGroup).MeasuredWidth - Width)
                        {
                            newx = (Parent as ViewGroup).MeasuredWidth - Width;
                        }
                    }
                    else
                    {
                        if (newx > ParentWidth- Width)
                        {
                            newx = ParentWidth - Width;
                        }
                    }
                    (LayoutParameters as ViewGroup.MarginLayoutParams).LeftMargin = newx;

                    // Reports the finger's total travel since Down, not the clamped change in
                    // margin.
                    this.dragged?.Invoke(this, x - mx);
                    Parent.RequestLayout();

                    break;
                case MotionEventActions.Up:

                    this.GestureEnd?.Invoke(this, x - mx);

                    break;

            }
            if (e.Action == MotionEventActions.Cancel || e.Action == MotionEventActions.Up)
            {
                Parent.RequestDisallowInterceptTouchEvent(false);
            }

            // Returning true consumes Down, so later Move and Up events keep coming to this view.
            return true;
        }
    }
}
