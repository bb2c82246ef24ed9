/*
 * Draws the resource usage screen model onto an Android canvas through an AndroidGraphics wrapper,
 * and turns one-finger drags into scrollbar positions. Sizes given to the model are in unscaled
 * units, meaning pixel size divided by Scale. Initialize must run before drawing or touch
 * handling, because both read ScreenControl. It also hooks the panel's OnInvalidate so that model
 * repaint requests redraw this view. A touch Down records the start point and the scrollbar
 * values, and each Move measures the drag from that start.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Velvario.HPV_Solo.Screens;
using Velvario.HPV_Solo.Screens.Resource_Usage;
using AlveTra;
using AlveTra.PseudoDrawing;
using AlveTra.PseudoInteractions;
using AlveTra.Screens;
using ProjectViewer_android.Classes.Drawing;

namespace ProjectViewer_android.Classes.Views.ResourceUsageView {
    public class NewResourceUsageView : View {
        /// <summary>
        /// Forwards the factor to the graphics wrapper so the drawing and the size math use the
        /// same scale.
        /// </summary>
        public float Scale {
            get => scale;
            set {
                scale = value;
                if (graphics != null)
                    graphics.scale = scale;
            }
        }
        public SResourceUsage ScreenControl { get; private set; }

        AndroidGraphics graphics;
        float startXLocation;
        float startYLocation;
        float hScrollValue;
        float vScrollValue;
        float scale = 1f;

        /// <summary>
        /// The graphics wrapper exists from construction, so a Scale set before Initialize already
        /// reaches it; the scale starts at 1.
        /// </summary>
        public NewResourceUsageView(Context context) : base(context) {
            graphics = new AndroidGraphics();
            graphics.scale = Scale;
        }

        public void Initialize(SResourceUsage screenControl) {
            if (screenControl == null) return;

            ScreenControl = screenControl;

            Resize();
            ScreenControl.panelResUsage.OnInvalidate = () => {
                Invalidate();
            };
        }

        /// <summary>
        /// The canvas is attached only for this one Draw call and is detached afterwards. The port
        /// is the pixel size divided by Scale, e.g. 800 px at scale 2 gives a 400-unit clip and
        /// panel width.
        /// </summary>
        protected override void OnDraw(Canvas canvas) {
            if (graphics == null) return;
            graphics.Canvas = canvas;
            var portWidth  = (int) (this.Width / Scale);
            var portHeight = (int) (this.Height / Scale);

            graphics.Clip = new Rectangle(0, 0, portWidth, portHeight);
            graphics.VisibleClipBounds = new Rectangle(0, 0, portWidth, portHeight);
            graphics.ClipBounds = new Rectangle(0, 0, portWidth, portHeight);

            ScreenControl.panelResUsage.Size = new Size(portWidth, portHeight);
            // The header receives the same port width so its columns match the panel below it.
            ScreenControl.panelHeader.Size = new Size(portWidth, -1);
            ScreenControl.resUsage.Draw(graphics);

            graphics.Canvas = null;
        }

        public override bool OnTouchEvent (MotionEvent e) {
            switch(e.Action) {
                // Returning true claims the gesture so the Move events that follow arrive here.
                case MotionEventActions.Down:
                    vScrollValue = ScreenControl.vScrollBar.Value;
                    startYLocation = e.GetY();
                    hScrollValue = ScreenControl.resUsage.hScrollBar.Value;
                    startXLocation = e.GetX();
                    return true;

                case MotionEventActions.Move:
                    var ydifference = startYLocation - e.GetY();
                    // Each 25 px of drag per unit of scale moves the bar one step. Dragging up 100
                    // px at scale 2 adds 100 / 25 / 2 = 2, and the result is then clamped to the
                    // range 0 to Maximum.
                    var yvalue = vScrollValue + ydifference / 25 / Scale;

                    if (yvalue < 0) {
                        yvalue = 0;
                    }
                    if (yvalue >= ScreenControl.vScrollBar.Maximum) {
                        yvalue = ScreenControl.vScrollBar.Maximum;
                    }

                    var xdifference = startXLocation - e.GetX();
                    // Horizontal drags use 20 px per step and clamp to the bar's Minimum..Maximum,
                    // read from resUsage.hScrollBar.
                    var xvalue = hScrollValue + xdifference / 20 / Scale;

                    if (xvalue < ScreenControl.resUsage.hScrollBar.Minimum) {
                        xvalue = ScreenControl.resUsage.hScrollBar.Minimum;
                    }
                    if (xvalue >= ScreenControl.resUsage.hScrollBar.Maximum) {
                        xvalue = ScreenControl.resUsage.hScrollBar.Maximum;
                    }

                    // A change is committed only once it reaches about one whole step, because
                    // Value takes an int. The start point then resets and the base keeps the
                    // fractional value (3.7 sets the bar to 3 but keeps 3.7), so later deltas
                    // build from there.
                    if (Math.Abs(ScreenControl.vScrollBar.Value - yvalue) > 0.99) {
                        ScreenControl.vScrollBar.RaiseEvents = true;
                        ScreenControl.vScrollBar.Value = (int) yvalue;
                        startYLocation = e.GetY();
                        vScrollValue = yvalue;
                    }

                    // The result is written to ScreenControl.hScrollBar, while the start value and
                    // the clamp range come from resUsage.hScrollBar.
                    if (Math.Abs(ScreenControl.hScrollBar.Value - xvalue) >= 1) {
                        ScreenControl.hScrollBar.RaiseEvents = true;
                        ScreenControl.hScrollBar.Value = (int) xvalue;
                        startXLocation = e.GetX();
                        hScrollValue = xvalue;
                    }
                    break;
            }

            // Move and every other action also go to the base handler; only Down returns early.
            return base.OnTouchEvent (e);
        }

        /// <summary>
        /// Sizes the usage panel's model from this view's pixel size in unscaled units; before
        /// layout Width and Height are 0 and so is the size. The grid sizes its own model.
        /// </summary>
        public void Resize() {
            var width  = (int) (this.Width / Scale);
            var height = (int) (this.Height / Scale);

            ScreenControl.panelResUsage.Size = new Size(width, height);
        }
    }
}
