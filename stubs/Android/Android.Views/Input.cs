// Stand-in for the Android platform (MotionEvent, gestures, Window, input methods): not the real Android; see README.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
	[Flags]
	public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6, Mask = 255, PointerIndexMask = 65280, PointerIndexShift = 8, PointerIdMask = 65280, PointerIdShift = 8 }

	/// <summary>A touch: the host makes these with Obtain and hands them to a view's DispatchTouchEvent.</summary>
	public sealed class MotionEvent : Java.Lang.Object
	{
		readonly float[] xs, ys;
		float offsetX, offsetY;

		MotionEvent (MotionEventActions action, float[] xs, float[] ys, float offsetX, float offsetY, long downTime, long eventTime)
		{
			Action = action; this.xs = xs; this.ys = ys; this.offsetX = offsetX; this.offsetY = offsetY;
			DownTime = downTime; EventTime = eventTime;
		}

		/// <summary>
		/// metaState is dropped in this stub, while Android keeps it on the event.
		/// </summary>
		public static MotionEvent Obtain (long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
			=> new MotionEvent (action, new[] { x }, new[] { y }, 0, 0, downTime, eventTime);

		/// <summary>A touch with several pointers (pointer ids are their indexes).</summary>
		public static MotionEvent Obtain (long downTime, long eventTime, MotionEventActions action, float[] xs, float[] ys)
			=> new MotionEvent (action, xs, ys, 0, 0, downTime, eventTime);

		internal MotionEvent Offset (float dx, float dy) => new MotionEvent (Action, xs, ys, offsetX + dx, offsetY + dy, DownTime, EventTime);
		internal MotionEvent Cancelled () => new MotionEvent (MotionEventActions.Cancel, xs, ys, offsetX, offsetY, DownTime, EventTime);

		/// <summary>Moves the position the view sees; the raw (screen) position stays, as on Android.</summary>
		public void OffsetLocation (float deltaX, float deltaY)
		{
			offsetX += deltaX;
			offsetY += deltaY;
		}

		public MotionEventActions Action { get; }
		public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
		public int ActionIndex => ((int) Action & (int) MotionEventActions.PointerIndexMask) >> 8;
		public long DownTime { get; }
		public long EventTime { get; }
		public int PointerCount => xs.Length;
		public float GetX () => xs[0] + offsetX;
		public float GetY () => ys[0] + offsetY;
		public float GetX (int pointerIndex) => xs[pointerIndex] + offsetX;
		public float GetY (int pointerIndex) => ys[pointerIndex] + offsetY;
		/// <summary>The position on the screen, where the device obtained the event.</summary>
		public float RawX => xs[0];
		public float RawY => ys[0];
		public int GetPointerId (int pointerIndex) => pointerIndex;
		public int FindPointerIndex (int pointerId) => pointerId < xs.Length ? pointerId : -1;
	}

	/// <summary>Finds taps and double taps in the touches it is given.</summary>
	public class GestureDetector : Java.Lang.Object
	{
		const long DoubleTapTimeout = 300;
		readonly IOnGestureListener listener;
		MotionEvent down, previousUp;
		int tapSerial;

		public GestureDetector (IOnGestureListener listener) { this.listener = listener; }
		public GestureDetector (Context context, IOnGestureListener listener) : this (listener) { }

		public event EventHandler<DoubleTapEventArgs> DoubleTap;
		public event EventHandler<SingleTapConfirmedEventArgs> SingleTapConfirmed;

		public bool OnTouchEvent (MotionEvent e)
		{
			// Only Down and Up are handled, so Move never cancels a tap and OnScroll, OnFling and
			// OnShowPress are never called. A Cancel also leaves the pending long press in place,
			// where Android drops the whole gesture.
			switch (e.ActionMasked) {
			case MotionEventActions.Down:
				var pressed = e;
				Android.App.UiQueue.PostDelayed (() => {
					if (down == pressed) {
						down = null;
						listener.OnLongPress (pressed);
					}
				}, 500);
				bool handled = false;
				// Only the time between the taps is checked. Android also requires the second tap
				// to land near the first.
				if (previousUp != null && e.EventTime - previousUp.EventTime <= DoubleTapTimeout) {
					tapSerial++;
					previousUp = null;
					handled = RaiseDoubleTap (e);
				}
				down = e;
				return listener.OnDown (e) | handled;
			case MotionEventActions.Up:
				if (down == null)
					return false;
				bool tap = listener.OnSingleTapUp (e);
				previousUp = e;
				int serial = ++tapSerial;
				var tapDown = down;
				Android.App.UiQueue.PostDelayed (() => {
					if (serial == tapSerial)
						RaiseSingleTapConfirmed (tapDown);
				}, DoubleTapTimeout);
				down = null;
				return tap;
			}
			return false;
		}

		bool RaiseDoubleTap (MotionEvent e)
		{
			if (DoubleTap != null) {
				var args = new DoubleTapEventArgs (true, e);
				DoubleTap (this, args);
				return args.Handled;
			}
			return (listener as IOnDoubleTapListener)?.OnDoubleTap (e) ?? false;
		}

		void RaiseSingleTapConfirmed (MotionEvent e)
		{
			if (SingleTapConfirmed != null)
				SingleTapConfirmed (this, new SingleTapConfirmedEventArgs (true, e));
			else
				(listener as IOnDoubleTapListener)?.OnSingleTapConfirmed (e);
		}

		public class DoubleTapEventArgs : EventArgs
		{
			public DoubleTapEventArgs (bool handled, MotionEvent e) { Handled = handled; Event = e; }
			public bool Handled { get; set; }
			public MotionEvent Event { get; }
		}

		public class SingleTapConfirmedEventArgs : EventArgs
		{
			public SingleTapConfirmedEventArgs (bool handled, MotionEvent e) { Handled = handled; Event = e; }
			public bool Handled { get; set; }
			public MotionEvent Event { get; }
		}

		public interface IOnGestureListener
		{
			bool OnDown (MotionEvent e);
			bool OnFling (MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
			void OnLongPress (MotionEvent e);
			bool OnScroll (MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
			void OnShowPress (MotionEvent e);
			bool OnSingleTapUp (MotionEvent e);
		}

		public interface IOnDoubleTapListener
		{
			bool OnDoubleTap (MotionEvent e);
			bool OnSingleTapConfirmed (MotionEvent e);
		}

		public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
		{
			public virtual bool OnDown (MotionEvent e) => false;
			public virtual bool OnFling (MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
			public virtual void OnLongPress (MotionEvent e) { }
			public virtual bool OnScroll (MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;
			public virtual void OnShowPress (MotionEvent e) { }
			public virtual bool OnSingleTapUp (MotionEvent e) => false;
			public virtual bool OnDoubleTap (MotionEvent e) => false;
			public virtual bool OnSingleTapConfirmed (MotionEvent e) => false;
		}
	}

	/// <summary>Turns two-finger moves into a scale factor.</summary>
	public class ScaleGestureDetector : Java.Lang.Object
	{
		readonly IOnScaleGestureListener listener;
		float previousSpan;

		public ScaleGestureDetector (Context context, IOnScaleGestureListener listener) { this.listener = listener; }

		public float ScaleFactor { get; private set; } = 1;
		public float FocusX { get; private set; }
		public float FocusY { get; private set; }
		public bool IsInProgress { get; private set; }

		public bool OnTouchEvent (MotionEvent e)
		{
			if (e.PointerCount < 2) {
				if (IsInProgress) {
					IsInProgress = false;
					listener.OnScaleEnd (this);
				}
				return false;
			}
			// The span is the distance between the first two pointers only. Android measures the
			// spread of all pointers around their focus.
			float dx = e.GetX (1) - e.GetX (0), dy = e.GetY (1) - e.GetY (0);
			float span = (float) Math.Sqrt (dx * dx + dy * dy);
			FocusX = (e.GetX (0) + e.GetX (1)) / 2;
			FocusY = (e.GetY (0) + e.GetY (1)) / 2;
			// The gesture begins at the first two-pointer event, with no span slop as on Android,
			// and it ends only when fewer than two pointers remain.
			if (!IsInProgress) {
				previousSpan = span;
				IsInProgress = listener.OnScaleBegin (this);
				return true;
			}
			ScaleFactor = previousSpan > 0 ? span / previousSpan : 1;
			if (listener.OnScale (this))
				previousSpan = span;
			return true;
		}

		public interface IOnScaleGestureListener
		{
			bool OnScale (ScaleGestureDetector detector);
			bool OnScaleBegin (ScaleGestureDetector detector);
			void OnScaleEnd (ScaleGestureDetector detector);
		}

		public class SimpleOnScaleGestureListener : Java.Lang.Object, IOnScaleGestureListener
		{
			public virtual bool OnScale (ScaleGestureDetector detector) => false;
			public virtual bool OnScaleBegin (ScaleGestureDetector detector) => true;
			public virtual void OnScaleEnd (ScaleGestureDetector detector) { }
		}
	}

	public enum WindowFeatures { NoTitle = 1 }

	[Flags]
	public enum WindowManagerFlags { LayoutNoLimits = 512, TranslucentStatus = 67108864, DrawsSystemBarBackgrounds = -2147483648 }

	[Flags]
	public enum SoftInput { StateUnspecified = 0, StateHidden = 2, StateAlwaysHidden = 3, AdjustResize = 16 }

	public class WindowManagerLayoutParams : ViewGroup.LayoutParams
	{
		public WindowManagerLayoutParams () : base (MatchParent, MatchParent) { }
		public GravityFlags Gravity { get; set; }
		public WindowManagerFlags Flags { get; set; }
		public SoftInput SoftInputMode { get; set; }
		public float DimAmount { get; set; }

		public int CopyFrom (WindowManagerLayoutParams o)
		{
			Width = o.Width; Height = o.Height; Gravity = o.Gravity; Flags = o.Flags; SoftInputMode = o.SoftInputMode; DimAmount = o.DimAmount;
			// Only these fields are copied and 0 is returned, while Android copies every field and
			// returns a mask of the fields that changed.
			return 0;
		}
	}

	/// <summary>The window of an activity or dialog: its decor view holds the content.</summary>
	public class Window : Java.Lang.Object
	{
		WindowManagerLayoutParams attributes = new WindowManagerLayoutParams ();

		internal Window (Context context, bool fillScreen)
		{
			DecorView = new DecorView (context);
			if (!fillScreen)
				attributes.Width = attributes.Height = ViewGroup.LayoutParams.WrapContent;
			DecorView.LayoutParameters = attributes;
		}

		public View DecorView { get; }
		internal DecorView Decor => (DecorView) DecorView;
		public View CurrentFocus => FindFocus (DecorView);

		public WindowManagerLayoutParams Attributes {
			get => attributes;
			set { attributes.CopyFrom (value); DecorView.RequestLayout (); }
		}

		static View FindFocus (View view)
		{
			if (view.IsFocused)
				return view;
			if (view is ViewGroup group)
				for (int i = 0; i < group.ChildCount; i++) {
					var found = FindFocus (group.GetChildAt (i));
					if (found != null)
						return found;
				}
			return null;
		}

		public void SetContentView (View view)
		{
			Decor.RemoveAllViews ();
			Decor.AddView (view, new ViewGroup.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
		}

		public T FindViewById<T> (int id) where T : View => DecorView.FindViewById<T> (id);
		public void SetLayout (int width, int height) { attributes.Width = width; attributes.Height = height; DecorView.RequestLayout (); }
		public void SetBackgroundDrawable (Drawable drawable) => DecorView.Background = drawable;
		public void SetBackgroundDrawableResource (int resId) => DecorView.SetBackgroundResource (resId);
		public void AddFlags (WindowManagerFlags flags) => attributes.Flags |= flags;
		public void ClearFlags (WindowManagerFlags flags) => attributes.Flags &= ~flags;
		public void SetSoftInputMode (SoftInput mode) => attributes.SoftInputMode = mode;
		/// <summary>
		/// The colour is only stored, and no status bar is drawn.
		/// </summary>
		public void SetStatusBarColor (Android.Graphics.Color color) => StatusBarColor = color;
		public Android.Graphics.Color StatusBarColor { get; private set; }
		public bool RequestFeature (WindowFeatures featureId) => true;
		public void SetGravity (GravityFlags gravity) => attributes.Gravity = gravity;
	}
}

namespace Android.Views.InputMethods
{
	[Flags]
	public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

	[Flags]
	public enum ShowFlags { Implicit = 1, Forced = 2 }

	/// <summary>There is no on-screen keyboard: showing and hiding only answer as Android does.</summary>
	public class InputMethodManager : Java.Lang.Object
	{
		public bool HideSoftInputFromWindow (Android.OS.IBinder windowToken, HideSoftInputFlags flags) => windowToken != null;
		public bool ShowSoftInput (View view, ShowFlags flags) => view != null && view.IsFocused;
	}
}

namespace Android.Views.Accessibility { static class NamespaceMarker { } }
namespace Android.Views.Animations { static class NamespaceMarker { } }
namespace Android.Gestures { static class NamespaceMarker { } }
