// Stand-in for the Android platform (Android.Views.ViewGroup and LayoutParams): not the real Android; see README.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	[Flags]
	public enum GravityFlags { NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Top = 48, Bottom = 80, Center = 17, FillHorizontal = 7, FillVertical = 112, Fill = 119, Start = 8388611, End = 8388613 }

	/// <summary>A view with children. Children are laid out by the subclass's simple rule.</summary>
	public class ViewGroup : View, IViewParent
	{
		readonly List<View> children = new List<View> ();

		public ViewGroup (Context context) : base (context) { }
		public ViewGroup (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public ViewGroup (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }
		protected ViewGroup (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		public int ChildCount => children.Count;
		public View GetChildAt (int index) => index >= 0 && index < children.Count ? children[index] : null;

		public void AddView (View child) => AddView (child, -1, child.LayoutParameters ?? GenerateDefaultLayoutParams ());
		public void AddView (View child, int index) => AddView (child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams ());

		/// <summary>Whether the parameters are of this layout's own kind; others are converted when the child is added.</summary>
		protected virtual bool CheckLayoutParams (LayoutParams p) => p != null;
		protected virtual LayoutParams GenerateLayoutParams (LayoutParams p) => p;
		public void AddView (View child, LayoutParams @params) => AddView (child, -1, @params);
		public void AddView (View child, int width, int height) { var lp = GenerateDefaultLayoutParams (); lp.Width = width; lp.Height = height; AddView (child, -1, lp); }

		public virtual void AddView (View child, int index, LayoutParams @params)
		{
			if (child.Parent != null)
				throw new Java.Lang.IllegalStateException ("The specified child already has a parent. You must call removeView() on the child's parent first.");
			child.LayoutParameters = CheckLayoutParams (@params) ? @params : GenerateLayoutParams (@params);
			child.Parent = this;
			if (RootView is DecorView decor)
				ViewTreeObserver.Attach (child, decor.Observer);
			// An index past the end appends the child here, whereas Android throws
			// IndexOutOfBoundsException for it; only a negative index means "append" on Android.
			if (index < 0 || index > children.Count)
				children.Add (child);
			else
				children.Insert (index, child);
			child.DispatchAttached ();
			RequestLayout ();
		}

		public virtual void RemoveView (View view)
		{
			if (children.Remove (view)) {
				view.Parent = null;
				view.DispatchDetached ();
				RequestLayout ();
			}
		}


		public virtual void RemoveAllViews ()
		{
			foreach (var child in children.ToArray ())
				RemoveView (child);
		}

		/// <summary>
		/// Android's ViewGroup makes plain LayoutParams both by default and from attributes; this
		/// stub makes MarginLayoutParams in both cases, so margins are read for every child.
		/// </summary>
		protected virtual LayoutParams GenerateDefaultLayoutParams () => new MarginLayoutParams (LayoutParams.WrapContent, LayoutParams.WrapContent);
		public virtual LayoutParams GenerateLayoutParams (IAttributeSet attrs) => new MarginLayoutParams (Context, attrs);

		/// <summary>
		/// This stub does nothing here, unlike Android, which records the request so that ancestors
		/// stop intercepting the rest of the gesture.
		/// </summary>
		public void RequestDisallowInterceptTouchEvent (bool disallowIntercept) { }
		IViewParent IViewParent.Parent => Parent;

		internal override View FindViewTraversal (int id)
		{
			if (id == Id)
				return this;
			foreach (var child in children) {
				var found = child.FindViewTraversal (id);
				if (found != null)
					return found;
			}
			return null;
		}

		public virtual bool OnInterceptTouchEvent (MotionEvent ev) => false;

		View touchTarget;

		/// <summary>Hands a press to the child under it that takes it (unless this group intercepts it), else handles it here; the rest
		/// of the gesture goes where the press went, as on Android (an intercepting group cancels it in the child and takes the rest).</summary>
		public override bool DispatchTouchEvent (MotionEvent e)
		{
			var action = e.ActionMasked;
			if (action == MotionEventActions.Down) {
				touchTarget = null;
				if (!OnInterceptTouchEvent (e)) {
					for (int i = children.Count - 1; i >= 0; i--) {
						var child = children[i];
						if (child.Visibility != ViewStates.Visible)
							continue;
						float x = e.GetX () - child.GetX (), y = e.GetY () - child.GetY ();
						if (x < 0 || y < 0 || x >= child.Width || y >= child.Height)
							continue;
						if (child.DispatchTouchEvent (e.Offset (-child.GetX (), -child.GetY ()))) {
							touchTarget = child;
							return true;
						}
					}
				}
			}
			var target = touchTarget;
			if (target == null || target.Parent != this) {
				touchTarget = null;
				return DispatchToSelf (e);
			}
			bool intercepted = OnInterceptTouchEvent (e);
			if (intercepted || action == MotionEventActions.Up || action == MotionEventActions.Cancel)
				touchTarget = null;
			return target.DispatchTouchEvent ((intercepted ? e.Cancelled () : e).Offset (-target.GetX (), -target.GetY ()));
		}

		protected override void DispatchDraw (Canvas canvas)
		{
			foreach (var child in children) {
				if (child.Visibility != ViewStates.Visible)
					continue;
				canvas.Save ();
				canvas.Translate (child.GetX (), child.GetY ());
				canvas.ClipRect (0, 0, child.Width, child.Height);
				child.Draw (canvas);
				canvas.Restore ();
			}
		}

		internal IEnumerable<View> Children => children;

		// simple layout: children stacked at the top left (FrameLayout-like), each sized by its LayoutParams
		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			int maxW = 0, maxH = 0;
			foreach (var child in children) {
				if (child.Visibility == ViewStates.Gone)
					continue;
				MeasureChildWithMargins (child, widthMeasureSpec, 0, heightMeasureSpec, 0);
				var m = child.LayoutParameters as MarginLayoutParams;
				maxW = Math.Max (maxW, child.MeasuredWidth + (m?.LeftMargin + m?.RightMargin ?? 0));
				maxH = Math.Max (maxH, child.MeasuredHeight + (m?.TopMargin + m?.BottomMargin ?? 0));
			}
			SetMeasuredDimension (ResolveSize (Math.Max (MinimumWidth, maxW + PaddingLeft + PaddingRight), widthMeasureSpec),
				ResolveSize (Math.Max (MinimumHeight, maxH + PaddingTop + PaddingBottom), heightMeasureSpec));
		}

		/// <summary>
		/// On Android, OnLayout is abstract in ViewGroup. This stub places every child that is not
		/// gone at the padding plus its margins, and it ignores gravity.
		/// </summary>
		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
			foreach (var child in children) {
				if (child.Visibility == ViewStates.Gone)
					continue;
				var m = child.LayoutParameters as MarginLayoutParams;
				int left = PaddingLeft + (m?.LeftMargin ?? 0), top = PaddingTop + (m?.TopMargin ?? 0);
				child.Layout (left, top, left + child.MeasuredWidth, top + child.MeasuredHeight);
			}
		}

		/// <summary>The child's measure spec for one dimension, as Android computes it.</summary>
		public static int GetChildMeasureSpec (int spec, int padding, int childDimension)
		{
			int size = Math.Max (0, MeasureSpec.GetSize (spec) - padding);
			var mode = MeasureSpec.GetMode (spec);
			if (childDimension >= 0)
				return MeasureSpec.MakeMeasureSpec (childDimension, MeasureSpecMode.Exactly);
			if (childDimension == LayoutParams.MatchParent)
				return MeasureSpec.MakeMeasureSpec (size, mode == MeasureSpecMode.Unspecified ? MeasureSpecMode.Unspecified : mode);
			return MeasureSpec.MakeMeasureSpec (size, mode == MeasureSpecMode.Unspecified ? MeasureSpecMode.Unspecified : MeasureSpecMode.AtMost);
		}

		protected void MeasureChildWithMargins (View child, int parentWidthMeasureSpec, int widthUsed, int parentHeightMeasureSpec, int heightUsed)
		{
			var lp = child.LayoutParameters ?? GenerateDefaultLayoutParams ();
			var m = lp as MarginLayoutParams;
			child.Measure (GetChildMeasureSpec (parentWidthMeasureSpec, PaddingLeft + PaddingRight + (m?.LeftMargin + m?.RightMargin ?? 0) + widthUsed, lp.Width),
				GetChildMeasureSpec (parentHeightMeasureSpec, PaddingTop + PaddingBottom + (m?.TopMargin + m?.BottomMargin ?? 0) + heightUsed, lp.Height));
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int FillParent = -1;
			public const int WrapContent = -2;

			public LayoutParams (int width, int height) { Width = width; Height = height; }
			public LayoutParams (LayoutParams source) { Width = source.Width; Height = source.Height; }
			public LayoutParams (Context c, IAttributeSet attrs)
			{
				var x = attrs as XmlAttributeSet;
				// If layout_width or layout_height is missing, this stub uses WrapContent, whereas
				// Android throws for a missing one.
				Width = x?.Size ("layout_width") ?? WrapContent;
				Height = x?.Size ("layout_height") ?? WrapContent;
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams (int width, int height) : base (width, height) { }
			public MarginLayoutParams (Context c, IAttributeSet attrs) : base (c, attrs)
			{
				if (!(attrs is XmlAttributeSet x))
					return;
				int all = x.Size ("layout_margin") ?? 0;
				LeftMargin = x.Size ("layout_marginLeft") ?? x.Size ("layout_marginStart") ?? all;
				TopMargin = x.Size ("layout_marginTop") ?? all;
				RightMargin = x.Size ("layout_marginRight") ?? x.Size ("layout_marginEnd") ?? all;
				BottomMargin = x.Size ("layout_marginBottom") ?? all;
			}
			public MarginLayoutParams (LayoutParams source) : base (source)
			{
				if (source is MarginLayoutParams m) {
					LeftMargin = m.LeftMargin; TopMargin = m.TopMargin; RightMargin = m.RightMargin; BottomMargin = m.BottomMargin;
				}
			}

			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }

			public void SetMargins (int left, int top, int right, int bottom)
			{
				LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
			}
		}
	}
}

namespace Java.Lang
{
	public class IllegalStateException : RuntimeException
	{
		public IllegalStateException (string message) : base (message) { }
	}
}
