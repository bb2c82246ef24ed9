// Stand-in for the Android platform (AndroidX.RecyclerView): not the real AndroidX; see README.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
	/// <summary>A list whose rows come from an adapter: the rows that fill the list's height, from the layout manager's
	/// first position, are created and bound; scrolling binds others.</summary>
	public class RecyclerView : ViewGroup
	{
		Adapter adapter;
		LayoutManager layoutManager;
		readonly List<ItemDecoration> decorations = new List<ItemDecoration> ();
		internal readonly List<ViewHolder> holders = new List<ViewHolder> ();
		internal ItemTouchHelper touchHelper;
		int boundExtent = -1;
		float downY;
		bool rebindPosted;

		public RecyclerView (Context context) : base (context) { }
		public RecyclerView (Context context, IAttributeSet attrs) : base (context, attrs) { }
		protected RecyclerView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		/// <summary>
		/// HasFixedSize is stored but nothing here reads it, so setting it changes no layout,
		/// unlike AndroidX, where a fixed size lets adapter changes skip a full relayout.
		/// </summary>
		public bool HasFixedSize { get; set; }
		protected override bool CheckLayoutParams (ViewGroup.LayoutParams p) => p is LayoutParams;
		protected override ViewGroup.LayoutParams GenerateLayoutParams (ViewGroup.LayoutParams p) => new LayoutParams (p);

		public void SetAdapter (Adapter adapter)
		{
			if (this.adapter != null)
				this.adapter.recyclerViews.Remove (this);
			this.adapter = adapter;
			adapter?.recyclerViews.Add (this);
			PostRebind ();
		}

		public void SetLayoutManager (LayoutManager layout)
		{
			layoutManager = layout;
			if (layout != null)
				layout.recyclerView = this;
			RequestLayout ();
		}

		public void AddItemDecoration (ItemDecoration decor) { decorations.Add (decor); Invalidate (); }

		/// <summary>Binds the rows from the first position until they fill the list (or the screen, before layout).</summary>
		internal void Rebind ()
		{
			foreach (var old in holders) {
				old.owner = null;
				adapter?.OnViewRecycled (old);
			}
			holders.Clear ();
			RemoveAllViews ();
			if (adapter == null)
				return;
			int count = adapter.ItemCount;
			int first = Math.Max (0, Math.Min (layoutManager?.firstPosition ?? 0, count - 1));
			int extent = Vertical ? Height : Width;
			boundExtent = extent;
			if (extent <= 0)
				extent = Vertical ? Android.App.Host.ScreenHeight : Android.App.Host.ScreenWidth;
			int crossSpec = Vertical
				? MeasureSpec.MakeMeasureSpec (Width > 0 ? Width : Android.App.Host.ScreenWidth, Width > 0 ? MeasureSpecMode.Exactly : MeasureSpecMode.AtMost)
				: MeasureSpec.MakeMeasureSpec (Height > 0 ? Height : Android.App.Host.ScreenHeight, Height > 0 ? MeasureSpecMode.Exactly : MeasureSpecMode.AtMost);
			int unspecified = MeasureSpec.MakeMeasureSpec (0, MeasureSpecMode.Unspecified);
			for (int i = first, filled = 0; i < count && filled < extent; i++) {
				int viewType = adapter.GetItemViewType (i);
				var holder = adapter.OnCreateViewHolder (this, viewType);
				holder.position = i;
				holder.ItemViewType = viewType;
				holder.owner = this;
				adapter.OnBindViewHolder (holder, i);
				holders.Add (holder);
				AddView (holder.ItemView, holder.ItemView.LayoutParameters ?? new LayoutParams (LayoutParams.MatchParent, LayoutParams.WrapContent));
				if (Vertical)
					MeasureChildWithMargins (holder.ItemView, crossSpec, 0, unspecified, 0);
				else
					MeasureChildWithMargins (holder.ItemView, unspecified, 0, crossSpec, 0);
				filled += Math.Max (MinRowExtent, Vertical ? holder.ItemView.MeasuredHeight : holder.ItemView.MeasuredWidth);
			}
		}

		/// <summary>Rows smaller than this count as this high when filling the list, so empty rows cannot make it endless.</summary>
		const int MinRowExtent = 8;

		/// <summary>Rebinds after the current work, once however often it is asked, as Android's next layout pass does.</summary>
		internal void PostRebind ()
		{
			if (rebindPosted)
				return;
			rebindPosted = true;
			Android.App.UiQueue.Post (() => {
				rebindPosted = false;
				Rebind ();
			});
		}

		internal void RebindItem (int position)
		{
			var holder = FindViewHolderForAdapterPosition (position);
			if (holder != null)
				adapter.OnBindViewHolder (holder, position);
		}

		internal ViewHolder FindViewHolderForAdapterPosition (int position) => holders.Find (h => h.position == position);

		public override bool DispatchTouchEvent (MotionEvent e) => (touchHelper != null && touchHelper.OnTouch (e)) || base.DispatchTouchEvent (e);

		/// <summary>A vertical drag of more than the touch slop scrolls the list by whole rows.</summary>
		public override bool OnInterceptTouchEvent (MotionEvent ev)
		{
			if (ev.ActionMasked == MotionEventActions.Down)
				downY = ev.GetY ();
			else if (ev.ActionMasked == MotionEventActions.Up && Math.Abs (ev.GetY () - downY) > TouchSlop && holders.Count > 0 && layoutManager != null) {
				int rowHeight = Math.Max (MinRowExtent, holders[0].ItemView.Height);
				layoutManager.ScrollToPosition (Math.Max (0, holders[0].position - (int) ((ev.GetY () - downY) / rowHeight)));
				return true;
			}
			return false;
		}

		/// <summary>
		/// This is a fixed pixel count, unlike AndroidX, which takes the touch slop from
		/// ViewConfiguration scaled for the device.
		/// </summary>
		const int TouchSlop = 16;

		/// <summary>As Android's, the list takes every touch that its rows leave (a list with a layout manager scrolls by it).</summary>
		public override bool OnTouchEvent (MotionEvent e) => layoutManager != null;

		bool Vertical => !(layoutManager is LinearLayoutManager l) || l.Orientation == LinearLayoutManager.Vertical;

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			int main = 0, cross = 0;
			foreach (var holder in holders) {
				var child = holder.ItemView;
				if (child.Visibility == ViewStates.Gone)
					continue;
				if (Vertical)
					MeasureChildWithMargins (child, widthMeasureSpec, 0, MeasureSpec.MakeMeasureSpec (0, MeasureSpecMode.Unspecified), 0);
				else
					MeasureChildWithMargins (child, MeasureSpec.MakeMeasureSpec (0, MeasureSpecMode.Unspecified), 0, heightMeasureSpec, 0);
				main += Vertical ? child.MeasuredHeight : child.MeasuredWidth;
				cross = Math.Max (cross, Vertical ? child.MeasuredWidth : child.MeasuredHeight);
			}
			SetMeasuredDimension (ResolveSize ((Vertical ? cross : main) + PaddingLeft + PaddingRight, widthMeasureSpec),
				ResolveSize ((Vertical ? main : cross) + PaddingTop + PaddingBottom, heightMeasureSpec));
		}

		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
			if ((Vertical ? b - t : r - l) != boundExtent)
				PostRebind ();
			int pos = Vertical ? PaddingTop : PaddingLeft;
			foreach (var holder in holders) {
				var child = holder.ItemView;
				if (child.Visibility == ViewStates.Gone)
					continue;
				if (Vertical) {
					child.Layout (PaddingLeft, pos, PaddingLeft + child.MeasuredWidth, pos + child.MeasuredHeight);
					pos += child.MeasuredHeight;
				} else {
					child.Layout (pos, PaddingTop, pos + child.MeasuredWidth, PaddingTop + child.MeasuredHeight);
					pos += child.MeasuredWidth;
				}
			}
		}

		protected override void DispatchDraw (Canvas canvas)
		{
			var state = new State ();
			foreach (var decor in decorations)
				decor.OnDraw (canvas, this, state);
			base.DispatchDraw (canvas);
			foreach (var decor in decorations)
				decor.OnDrawOver (canvas, this, state);
		}

		public abstract class Adapter : Java.Lang.Object
		{
			internal readonly List<RecyclerView> recyclerViews = new List<RecyclerView> ();

			protected Adapter () { }
			protected Adapter (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

			public abstract int ItemCount { get; }
			public abstract ViewHolder OnCreateViewHolder (ViewGroup parent, int viewType);
			public abstract void OnBindViewHolder (ViewHolder holder, int position);
			public virtual int GetItemViewType (int position) => 0;
			public virtual long GetItemId (int position) => -1;
			public virtual void OnViewRecycled (Java.Lang.Object holder) { }

			public void NotifyDataSetChanged () { foreach (var r in recyclerViews) r.PostRebind (); }
			/// <summary>
			/// The bound row is rebound at once, inside this call, while AndroidX marks it and
			/// rebinds it on the next layout pass.
			/// </summary>
			public void NotifyItemChanged (int position) { foreach (var r in recyclerViews.ToArray ()) r.RebindItem (position); }
			/// <summary>
			/// Removal and insertion rebind the whole list here, with no item animation, unlike
			/// AndroidX, which updates and animates only the affected rows.
			/// </summary>
			public void NotifyItemRemoved (int position) => NotifyDataSetChanged ();
			public void NotifyItemInserted (int position) => NotifyDataSetChanged ();
		}

		public abstract class ViewHolder : Java.Lang.Object
		{
			internal int position = -1;
			internal RecyclerView owner;

			protected ViewHolder (View itemView) { ItemView = itemView; }

			public View ItemView { get; }
			public int AdapterPosition => owner != null ? position : -1;
			public int ItemViewType { get; internal set; }
		}

		public abstract class LayoutManager : Java.Lang.Object
		{
			internal RecyclerView recyclerView;
			internal int firstPosition;

			/// <summary>Shows the list from this position on.</summary>
			public virtual void ScrollToPosition (int position)
			{
				firstPosition = Math.Max (0, position);
				// The rows are rebound at once, inside this call, while AndroidX only requests a
				// layout that shows the position later.
				recyclerView?.Rebind ();
			}

			/// <summary>
			/// Every layout manager here answers true, while AndroidX's base LayoutManager answers
			/// false unless a subclass overrides it.
			/// </summary>
			public virtual bool SupportsPredictiveItemAnimations () => true;
			public View FindViewByPosition (int position) => recyclerView?.FindViewHolderForAdapterPosition (position)?.ItemView;
		}

		public class ItemDecoration : Java.Lang.Object
		{
			public virtual void OnDraw (Canvas c, RecyclerView parent, State state) { }
			public virtual void OnDrawOver (Canvas c, RecyclerView parent, State state) { }
		}

		public class State : Java.Lang.Object { }

		public new class LayoutParams : ViewGroup.MarginLayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height) { }
			public LayoutParams (ViewGroup.LayoutParams source) : base (source) { }
		}
	}

	public class LinearLayoutManager : RecyclerView.LayoutManager
	{
		public const int Horizontal = 0;
		public const int Vertical = 1;

		public LinearLayoutManager (Context context) : this (context, Vertical, false) { }
		/// <summary>
		/// reverseLayout is ignored, so rows always run from the start, unlike AndroidX, which lays
		/// them out from the end when it is true.
		/// </summary>
		public LinearLayoutManager (Context context, int orientation, bool reverseLayout) { Orientation = orientation; }

		public int Orientation { get; set; }

		public int FindFirstVisibleItemPosition () => recyclerView == null || recyclerView.holders.Count == 0 ? -1 : recyclerView.holders[0].position;
		public int FindLastVisibleItemPosition () => recyclerView == null || recyclerView.holders.Count == 0 ? -1 : recyclerView.holders[recyclerView.holders.Count - 1].position;
		/// <summary>
		/// The offset is ignored, so the row goes to the very start, unlike AndroidX, which places
		/// it that many pixels from the start.
		/// </summary>
		public void ScrollToPositionWithOffset (int position, int offset) => ScrollToPosition (position);
	}

	public class ItemTouchHelper : Java.Lang.Object
	{
		public const int Left = 4;
		public const int Right = 8;
		readonly Callback callback;
		RecyclerView.ViewHolder swiping;
		float startX;

		public ItemTouchHelper (Callback callback) { this.callback = callback; }

		public RecyclerView RecyclerView { get; private set; }
		public void AttachToRecyclerView (RecyclerView recyclerView)
		{
			RecyclerView = recyclerView;
			recyclerView.touchHelper = this;
		}

		/// <summary>A drag across more than half a row, in a direction the callback allows, swipes the row.</summary>
		internal bool OnTouch (MotionEvent e)
		{
			switch (e.ActionMasked) {
			case MotionEventActions.Down:
				swiping = null;
				foreach (var holder in RecyclerView.holders)
					if (e.GetY () >= holder.ItemView.Top && e.GetY () < holder.ItemView.Bottom)
						swiping = holder;
				startX = e.GetX ();
				return false;
			case MotionEventActions.Up:
				var row = swiping;
				swiping = null;
				if (row == null)
					return false;
				float dx = e.GetX () - startX;
				int direction = dx < 0 ? Left : Right;
				int swipeFlags = (callback.GetMovementFlags (RecyclerView, row) >> 8) & 0xFF;
				if ((swipeFlags & direction) == 0 || Math.Abs (dx) < row.ItemView.Width / 2f)
					return false;
				callback.OnSwiped (row, direction);
				return true;
			}
			return false;
		}

		public abstract class Callback : Java.Lang.Object
		{
			public static int MakeMovementFlags (int dragFlags, int swipeFlags) => dragFlags << 16 | swipeFlags << 8 | (swipeFlags | dragFlags);
			public abstract int GetMovementFlags (RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);
			/// <summary>
			/// Nothing here calls OnMove or OnChildDraw, so rows cannot be dragged or drawn
			/// mid-swipe, and a short fast fling never swipes; AndroidX's ItemTouchHelper does all
			/// of these.
			/// </summary>
			public abstract bool OnMove (RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);
			public abstract void OnSwiped (RecyclerView.ViewHolder viewHolder, int direction);
			public virtual void OnChildDraw (Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
				=> viewHolder.ItemView.SetX (viewHolder.ItemView.Left + dX);
		}
	}
}
