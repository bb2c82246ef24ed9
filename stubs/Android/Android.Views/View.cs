// Stand-in for the Android platform (Android.Views.View): not the real Android; see README.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	public enum TextAlignment { Inherit = 0, Gravity = 1, TextStart = 2, TextEnd = 3, Center = 4, ViewStart = 5, ViewEnd = 6 }

	public enum MeasureSpecMode { Unspecified = 0, Exactly = 1073741824, AtMost = -2147483648 }

	public interface IViewParent
	{
		void RequestLayout ();
		void RequestDisallowInterceptTouchEvent (bool disallowIntercept);
		IViewParent Parent { get; }
	}

	/// <summary>A view: it keeps its properties, listeners, place and size; input calls raise the app's handlers.</summary>
	public class View : Java.Lang.Object
	{
		static int nextGeneratedId = 1;
		Context context;
		ViewStates visibility;
		bool enabled = true;
		IOnTouchListener touchListener;
		IOnCreateContextMenuListener contextMenuListener;
		float translationX, translationY;
		internal bool focused;

		public View (Context context) { this.context = context; }
		public View (Context context, IAttributeSet attrs) : this (context) { ApplyAttributes (attrs as XmlAttributeSet); }
		public View (Context context, IAttributeSet attrs, int defStyleAttr) : this (context, attrs) { }
		public View (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this (context, attrs) { }
		protected View (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		public Context Context => context;

		/// <summary>The View attributes of a layout element.</summary>
		void ApplyAttributes (XmlAttributeSet attrs)
		{
			if (attrs == null)
				return;
			var id = attrs.Android ("id");
			if (id != null)
				Id = Content.Res.ResourceTable.FromReference (id, -1);
			switch (attrs.Android ("visibility")) {
			case "gone": visibility = ViewStates.Gone; break;
			case "invisible": visibility = ViewStates.Invisible; break;
			}
			if (attrs.Android ("enabled") == "false")
				enabled = false;
			if (attrs.Android ("clickable") == "true")
				Clickable = true;
			var tag = attrs.Android ("tag");
			if (tag != null)
				Tag = tag;
			// Only the single padding attribute is read here. paddingLeft, paddingStart and the
			// like are ignored, unlike Android.
			var padding = attrs.Android ("padding");
			if (padding != null) {
				int p = (int) XmlAttributeSet.Dimension (padding);
				PaddingLeft = PaddingTop = PaddingRight = PaddingBottom = p;
			}
			// Only colour backgrounds (# or @color/) are applied here. A drawable reference is
			// ignored, where Android loads it.
			var background = attrs.Android ("background");
			if (background != null && (background.StartsWith ("#", StringComparison.Ordinal) || background.StartsWith ("@color/", StringComparison.Ordinal)))
				Background = new ColorDrawable (new Color (background.StartsWith ("#", StringComparison.Ordinal) ? Color.ParseColor (background).ToArgb () : Resources.GetColor (Content.Res.ResourceTable.Lookup ("Color", background.Substring (7)))));
			var minWidth = attrs.Size ("minWidth");
			if (minWidth > 0)
				MinimumWidth = minWidth.Value;
			var minHeight = attrs.Size ("minHeight");
			if (minHeight > 0)
				MinimumHeight = minHeight.Value;
		}
		public Resources Resources => Resources.Instance;
		public virtual int Id { get; set; } = -1;
		public Java.Lang.Object Tag { get; set; }
		public IViewParent Parent { get; internal set; }

		public View RootView {
			get {
				View view = this;
				while (view.Parent is View parent)
					view = parent;
				return view;
			}
		}

		public ViewStates Visibility {
			get => visibility;
			set {
				if (visibility == value)
					return;
				visibility = value;
				OnVisibilityChanged (this, value);
				RequestLayout ();
			}
		}

		public virtual bool Enabled { get => enabled; set => enabled = value; }
		public bool Clickable { get; set; }
		public bool LongClickable { get; set; }
		public bool Focusable { get; set; }
		public bool FocusableInTouchMode { get; set; }
		public bool Selected { get; set; }
		/// <summary>
		/// Alpha and Rotation are only stored, and the stub's drawing and hit rectangles ignore
		/// them. Android applies both when the view is drawn.
		/// </summary>
		public float Alpha { get; set; } = 1;
		public float Rotation { get; set; }
		public Drawable Background { get; set; }
		public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
		public int PaddingLeft { get; private set; }
		public int PaddingTop { get; private set; }
		public int PaddingRight { get; private set; }
		public int PaddingBottom { get; private set; }
		public int MinimumWidth { get; private set; }
		public int MinimumHeight { get; private set; }
		public Android.OS.IBinder WindowToken => RootView is DecorView decor ? decor.Token : null;
		/// <summary>The observer of the view's window; a view outside any window keeps its own until it is attached to one, as on Android.</summary>
		public ViewTreeObserver ViewTreeObserver => RootView is DecorView decor ? decor.Observer : floatingObserver ?? (floatingObserver = new ViewTreeObserver ());
		internal ViewTreeObserver floatingObserver;
		public bool IsFocused => focused;
		internal bool IsShown {
			get {
				for (View view = this; view != null; view = view.Parent as View)
					if (view.Visibility != ViewStates.Visible)
						return false;
				return RootView is DecorView;
			}
		}

		// place and size
		public int Left { get; private set; }
		public int Top { get; private set; }
		public int Right { get; private set; }
		public int Bottom { get; private set; }
		public int Width => Right - Left;
		public int Height => Bottom - Top;
		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }
		public float GetX () => Left + translationX;
		public float GetY () => Top + translationY;
		public void SetX (float x) { translationX = x - Left; }
		public void SetY (float y) { translationY = y - Top; }

		/// <summary>
		/// Generated ids start at 0x00100001 here, while Android hands out 1, 2, 3 and so on.
		/// </summary>
		public static int GenerateViewId () => 0x00100000 + nextGeneratedId++;

		public void SetBackgroundColor (Color color) { Background = new ColorDrawable (color); }
		public void SetBackgroundResource (int resid) { Background = resid == 0 ? null : Drawable.FromResource (resid); }
		public void SetBackgroundDrawable (Drawable drawable) { Background = drawable; }

		public virtual void SetPadding (int left, int top, int right, int bottom)
		{
			PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom;
			RequestLayout ();
		}

		public void SetMinimumWidth (int minWidth) { MinimumWidth = minWidth; RequestLayout (); }
		public void SetMinimumHeight (int minHeight) { MinimumHeight = minHeight; RequestLayout (); }

		public void SetOnTouchListener (IOnTouchListener l) { touchListener = l; }
		public void SetOnCreateContextMenuListener (IOnCreateContextMenuListener l) { contextMenuListener = l; LongClickable = true; }

		// finding views
		public T FindViewById<T> (int id) where T : View => FindViewTraversal (id) as T;
		public View FindViewById (int id) => FindViewTraversal (id);
		internal virtual View FindViewTraversal (int id) => id == Id ? this : null;

		public static View Inflate (Context context, int resource, ViewGroup root) => LayoutInflater.From (context).Inflate (resource, root);

		// focus
		public bool RequestFocus ()
		{
			// Focus is taken even by a view that is not focusable, is disabled or is hidden, and
			// the result is always true. Android refuses such a view and returns false.
			if (focused)
				return true;
			if (RootView is View root)
				ClearFocusIn (root);
			focused = true;
			FocusChange?.Invoke (this, new FocusChangeEventArgs (true));
			return true;
		}

		static void ClearFocusIn (View view)
		{
			if (view.focused)
				view.ClearFocus ();
			if (view is ViewGroup group)
				for (int i = 0; i < group.ChildCount; i++)
					ClearFocusIn (group.GetChildAt (i));
		}

		public void ClearFocus ()
		{
			if (!focused)
				return;
			focused = false;
			FocusChange?.Invoke (this, new FocusChangeEventArgs (false));
		}

		// events
		EventHandler click;
		/// <summary>A click handler makes the view clickable, as setOnClickListener does.</summary>
		public event EventHandler Click {
			add { click += value; Clickable = true; }
			remove => click -= value;
		}
		public event EventHandler<LongClickEventArgs> LongClick;
		public event EventHandler<TouchEventArgs> Touch;
		public event EventHandler<FocusChangeEventArgs> FocusChange;
		public event EventHandler<LayoutChangeEventArgs> LayoutChange;

		/// <summary>Raises the click handlers, as a tap does.</summary>
		public virtual bool PerformClick ()
		{
			var handler = click;
			if (handler == null)
				return false;
			handler (this, EventArgs.Empty);
			return true;
		}

		public bool PerformLongClick ()
		{
			var handler = LongClick;
			if (handler != null) {
				var args = new LongClickEventArgs (true);
				handler (this, args);
				if (args.Handled)
					return true;
			}
			if (contextMenuListener != null) {
				var menu = new ContextMenu ();
				contextMenuListener.OnCreateContextMenu (menu, this, null);
				ContextMenu.Shown = menu;
				return true;
			}
			return false;
		}

		/// <summary>Delivers a touch: the touch listener first, then OnTouchEvent.</summary>
		public virtual bool DispatchTouchEvent (MotionEvent e) => DispatchToSelf (e);

		/// <summary>The view's own part of a touch, without its children: the touch listener first, then OnTouchEvent (what a group
		/// does with a touch that none of its children took; the device hands a tap up its parents so).</summary>
		public bool DispatchToSelf (MotionEvent e)
		{
			if (Touch != null) {
				var args = new TouchEventArgs (true, e);
				Touch (this, args);
				if (args.Handled)
					return true;
			}
			if (touchListener != null && touchListener.OnTouch (this, e))
				return true;
			return OnTouchEvent (e);
		}

		MotionEvent pressed;
		bool longPressed;

		/// <summary>A press and release is a click (a view focusable in touch mode takes the focus instead, when it has not got it);
		/// a press held for half a second is a long click.</summary>
		public virtual bool OnTouchEvent (MotionEvent e)
		{
			bool clickable = Clickable || click != null;
			if (!Enabled)
				return clickable;
			// Move is not handled, so a press that slides off the view still clicks on release.
			// Android cancels the press once the finger leaves the view.
			switch (e.ActionMasked) {
			case MotionEventActions.Down:
				var down = pressed = e;
				longPressed = false;
				if (LongClickable || LongClick != null)
					Android.App.UiQueue.PostDelayed (() => {
						if (pressed == down)
							longPressed = PerformLongClick ();
					}, LongPressMillis);
				return clickable || LongClickable;
			case MotionEventActions.Up:
				bool wasLong = longPressed;
				pressed = null;
				bool focusTaken = (clickable || LongClickable) && Focusable && FocusableInTouchMode && !focused && RequestFocus ();
				if (!wasLong && clickable && !focusTaken)
					PerformClick ();
				return clickable || LongClickable;
			case MotionEventActions.Cancel:
				pressed = null;
				break;
			}
			return clickable;
		}

		const int LongPressMillis = 500;

		// drawing
		public virtual void Invalidate () { }
		/// <summary>
		/// Invalidate, with or without a rectangle, does nothing here, so a view is drawn only when
		/// the host calls Draw. Android schedules a redraw instead.
		/// </summary>
		public void Invalidate (Rect dirty) => Invalidate ();

		public virtual void Draw (Canvas canvas)
		{
			Background?.SetBounds (0, 0, Width, Height);
			Background?.Draw (canvas);
			OnDraw (canvas);
			DispatchDraw (canvas);
		}

		protected virtual void OnDraw (Canvas canvas) { }
		protected virtual void DispatchDraw (Canvas canvas) { }

		// layout
		public virtual void RequestLayout ()
		{
			if (RootView is DecorView decor)
				decor.Observer.layoutRequested = true;
			ViewTreeObserver.ScheduleTraversal ();
		}

		public void Measure (int widthMeasureSpec, int heightMeasureSpec) => OnMeasure (widthMeasureSpec, heightMeasureSpec);

		/// <summary>A plain view takes the size it is offered (Android's getDefaultSize); the stand-in's widgets wrap their content.</summary>
		protected virtual void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			int width = Math.Max (MinimumWidth, SuggestedWidth ()), height = Math.Max (MinimumHeight, SuggestedHeight ());
			SetMeasuredDimension (WrapsContent ? ResolveSize (width, widthMeasureSpec) : GetDefaultSize (width, widthMeasureSpec),
				WrapsContent ? ResolveSize (height, heightMeasureSpec) : GetDefaultSize (height, heightMeasureSpec));
		}

		/// <summary>True for the widgets (text, image, progress) that measure their content as Android's own do.</summary>
		internal virtual bool WrapsContent => false;

		/// <summary>The content size a view wants when it wraps its content.</summary>
		internal virtual int SuggestedWidth () => PaddingLeft + PaddingRight + (Background?.IntrinsicWidth > 0 ? Background.IntrinsicWidth : 0);
		internal virtual int SuggestedHeight () => PaddingTop + PaddingBottom + (Background?.IntrinsicHeight > 0 ? Background.IntrinsicHeight : 0);

		public static int GetDefaultSize (int size, int measureSpec) => MeasureSpec.GetMode (measureSpec) == MeasureSpecMode.Unspecified ? size : MeasureSpec.GetSize (measureSpec);

		public static int ResolveSize (int size, int measureSpec)
		{
			switch (MeasureSpec.GetMode (measureSpec)) {
			case MeasureSpecMode.Exactly: return MeasureSpec.GetSize (measureSpec);
			case MeasureSpecMode.AtMost: return Math.Min (size, MeasureSpec.GetSize (measureSpec));
			}
			return size;
		}

		protected void SetMeasuredDimension (int measuredWidth, int measuredHeight)
		{
			MeasuredWidth = measuredWidth;
			MeasuredHeight = measuredHeight;
		}

		public void Layout (int l, int t, int r, int b)
		{
			bool changed = l != Left || t != Top || r != Right || b != Bottom;
			int oldL = Left, oldT = Top, oldR = Right, oldB = Bottom;
			Left = l; Top = t; Right = r; Bottom = b;
			OnLayout (changed, l, t, r, b);
			if (changed)
				LayoutChange?.Invoke (this, new LayoutChangeEventArgs (l, t, r, b, oldL, oldT, oldR, oldB));
		}

		protected virtual void OnLayout (bool changed, int left, int top, int right, int bottom) { }

		public bool GetGlobalVisibleRect (Rect r)
		{
			int x = 0, y = 0;
			for (View view = this; view != null; view = view.Parent as View) {
				x += view.Left + (int) view.translationX;
				y += view.Top + (int) view.translationY;
			}
			// The rectangle is not clipped to the parents' bounds here, as Android clips it, so a
			// view that extends past its parent keeps its full size.
			r.Set (x, y, x + Width, y + Height);
			return IsShown && Width > 0 && Height > 0;
		}

		public void GetLocationOnScreen (int[] location)
		{
			var r = new Rect ();
			GetGlobalVisibleRect (r);
			location[0] = r.Left;
			location[1] = r.Top;
		}

		public void GetHitRect (Rect outRect) => outRect.Set (Left + (int) translationX, Top + (int) translationY, Right + (int) translationX, Bottom + (int) translationY);
		/// <summary>
		/// This always gives the whole screen. Android leaves out the status bar and the on-screen
		/// keyboard.
		/// </summary>
		public void GetWindowVisibleDisplayFrame (Rect outRect) => outRect.Set (0, 0, Android.App.Host.ScreenWidth, Android.App.Host.ScreenHeight);

		public bool Post (Action action) { Android.App.UiQueue.Post (action); return true; }
		public bool PostDelayed (Action action, long delayMillis) { Android.App.UiQueue.PostDelayed (action, delayMillis); return true; }

		// overridable callbacks
		protected virtual void OnVisibilityChanged (View changedView, ViewStates visibility) { }
		protected virtual void OnConfigurationChanged (Configuration newConfig) { }
		protected virtual void OnAttachedToWindow () { }
		protected virtual void OnDetachedFromWindow () { }
		internal void DispatchAttached () => OnAttachedToWindow ();
		internal void DispatchDetached () => OnDetachedFromWindow ();

		public class LongClickEventArgs : EventArgs
		{
			public LongClickEventArgs (bool handled) { Handled = handled; }
			public bool Handled { get; set; }
		}

		public class TouchEventArgs : EventArgs
		{
			public TouchEventArgs (bool handled, MotionEvent e) { Handled = handled; Event = e; }
			public bool Handled { get; set; }
			public MotionEvent Event { get; }
		}

		public class FocusChangeEventArgs : EventArgs
		{
			public FocusChangeEventArgs (bool hasFocus) { HasFocus = hasFocus; }
			public bool HasFocus { get; }
		}

		public class LayoutChangeEventArgs : EventArgs
		{
			public LayoutChangeEventArgs (int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
			{
				Left = left; Top = top; Right = right; Bottom = bottom;
				OldLeft = oldLeft; OldTop = oldTop; OldRight = oldRight; OldBottom = oldBottom;
			}
			public int Left { get; }
			public int Top { get; }
			public int Right { get; }
			public int Bottom { get; }
			public int OldLeft { get; }
			public int OldTop { get; }
			public int OldRight { get; }
			public int OldBottom { get; }
		}

		public interface IOnTouchListener
		{
			bool OnTouch (View v, MotionEvent e);
		}

		public interface IOnClickListener
		{
			void OnClick (View v);
		}

		public interface IOnCreateContextMenuListener
		{
			void OnCreateContextMenu (IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo);
		}

		public static class MeasureSpec
		{
			public static int MakeMeasureSpec (int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int) mode;
			public static int GetSize (int measureSpec) => measureSpec & 0x3FFFFFFF;
			public static MeasureSpecMode GetMode (int measureSpec) => (MeasureSpecMode) (measureSpec & unchecked ((int) 0xC0000000));
		}
	}

	/// <summary>The root of a window (an activity's or a dialog's): it fills the screen, or wraps its content for a dialog.</summary>
	sealed class DecorView : Android.Widget.FrameLayout
	{
		internal readonly Android.OS.IBinder Token = new Android.OS.Binder ();
		internal readonly ViewTreeObserver Observer = new ViewTreeObserver ();
		public DecorView (Context context) : base (context) { }
	}

	public interface IContextMenuContextMenuInfo { }

	public interface IMenuItem
	{
		int ItemId { get; }
		int GroupId { get; }
		string TitleFormatted { get; }
		IMenuItem SetOnMenuItemClickListener (IMenuItemOnMenuItemClickListener menuItemClickListener);
	}

	public interface IMenuItemOnMenuItemClickListener
	{
		bool OnMenuItemClick (IMenuItem item);
	}

	public interface IContextMenu
	{
		IMenuItem Add (int groupId, int itemId, int order, string title);
	}

	/// <summary>A context menu: the host can list its items and pick one.</summary>
	public sealed class ContextMenu : IContextMenu
	{
		/// <summary>The context menu now open (by a long press), or null.</summary>
		public static ContextMenu Shown { get; set; }
		public readonly List<Item> Items = new List<Item> ();

		/// <summary>
		/// The order argument is ignored, so items stay in the order they were added, while Android
		/// sorts them by order.
		/// </summary>
		public IMenuItem Add (int groupId, int itemId, int order, string title)
		{
			var item = new Item (groupId, itemId, title);
			Items.Add (item);
			return item;
		}

		/// <summary>Picks an item as a tap does; returns whether a listener handled it.</summary>
		public bool Pick (int index)
		{
			Shown = null;
			var item = Items[index];
			return item.Listener != null && item.Listener.OnMenuItemClick (item);
		}

		public sealed class Item : IMenuItem
		{
			internal Item (int groupId, int itemId, string title) { GroupId = groupId; ItemId = itemId; TitleFormatted = title; }
			public int ItemId { get; }
			public int GroupId { get; }
			public string TitleFormatted { get; }
			internal IMenuItemOnMenuItemClickListener Listener;
			public IMenuItem SetOnMenuItemClickListener (IMenuItemOnMenuItemClickListener l) { Listener = l; return this; }
		}
	}

	/// <summary>The global-layout listeners of one window (a view outside any window has its own until it is attached); the layout
	/// pass lays out every window and tells the listeners of each window that asked for a layout since the last pass.</summary>
	public sealed class ViewTreeObserver : Java.Lang.Object
	{
		static bool traversalScheduled;
		readonly List<IOnGlobalLayoutListener> listeners = new List<IOnGlobalLayoutListener> ();
		internal bool layoutRequested;

		public event EventHandler GlobalLayout;

		public void AddOnGlobalLayoutListener (IOnGlobalLayoutListener listener) => listeners.Add (listener);
		public void RemoveOnGlobalLayoutListener (IOnGlobalLayoutListener victim) => listeners.Remove (victim);
		public void RemoveGlobalOnLayoutListener (IOnGlobalLayoutListener victim) => listeners.Remove (victim);
		/// <summary>
		/// This is always true. On Android an observer stops being alive once its listeners are
		/// merged into a window's observer, which is what Attach does here.
		/// </summary>
		public bool IsAlive => true;

		/// <summary>A view and its children join a window: the listeners added while they were outside it move to its observer.</summary>
		internal static void Attach (View view, ViewTreeObserver window)
		{
			var floating = view.floatingObserver;
			if (floating != null) {
				view.floatingObserver = null;
				window.listeners.AddRange (floating.listeners);
				window.GlobalLayout += floating.GlobalLayout;
			}
			if (view is ViewGroup group)
				for (int i = 0; i < group.ChildCount; i++)
					Attach (group.GetChildAt (i), window);
		}

		/// <summary>Layout runs once a frame, after the work that asked for it.</summary>
		const int FrameMillis = 16;

		internal static void ScheduleTraversal ()
		{
			if (traversalScheduled)
				return;
			traversalScheduled = true;
			Android.App.UiQueue.PostDelayed (PerformTraversal, FrameMillis);
		}

		/// <summary>Measures and lays out every window: activities fill the screen, dialogs wrap their content.</summary>
		public static void PerformTraversal ()
		{
			traversalScheduled = false;
			int w = Android.App.Host.ScreenWidth, h = Android.App.Host.ScreenHeight;
			var roots = new List<View> ();
			foreach (var activity in Android.App.Host.Activities)
				roots.Add (activity.Window.DecorView);
			foreach (var dialog in Android.App.Host.Dialogs)
				roots.Add (dialog.Window.DecorView);
			foreach (var popup in Android.App.Host.Popups)
				roots.Add (popup.Decor);
			var laidOut = new List<ViewTreeObserver> ();
			foreach (var root in roots) {
				var lp = root.LayoutParameters;
				bool full = lp == null || lp.Width == ViewGroup.LayoutParams.MatchParent;
				root.Measure (View.MeasureSpec.MakeMeasureSpec (full ? w : (lp.Width > 0 ? lp.Width : w), full || lp.Width > 0 ? MeasureSpecMode.Exactly : MeasureSpecMode.AtMost),
					View.MeasureSpec.MakeMeasureSpec (lp != null && lp.Height > 0 ? lp.Height : h, lp == null || lp.Height == ViewGroup.LayoutParams.MatchParent || lp.Height > 0 ? MeasureSpecMode.Exactly : MeasureSpecMode.AtMost));
				// Every window is centred on the screen, and the gravity set through
				// Window.SetGravity is not used. Android places a window by its gravity.
				int left = (w - root.MeasuredWidth) / 2, top = (h - root.MeasuredHeight) / 2;
				root.Layout (left, top, left + root.MeasuredWidth, top + root.MeasuredHeight);
				var observer = ((DecorView) root).Observer;
				if (observer.layoutRequested) {
					observer.layoutRequested = false;
					laidOut.Add (observer);
				}
			}
			foreach (var observer in laidOut)
				observer.DispatchOnGlobalLayout ();
		}

		void DispatchOnGlobalLayout ()
		{
			foreach (var listener in listeners.ToArray ())
				listener.OnGlobalLayout ();
			GlobalLayout?.Invoke (this, EventArgs.Empty);
		}

		public interface IOnGlobalLayoutListener
		{
			void OnGlobalLayout ();
		}
	}
}

namespace Android.OS
{
	public interface IBinder { }
	public class Binder : Java.Lang.Object, IBinder { }
}
