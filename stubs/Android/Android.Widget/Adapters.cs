// Stand-in for the Android platform (Android.Widget adapters, list views, spinners, filters): not the real Android; see README.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public enum ChoiceMode { None = 0, Single = 1, Multiple = 2 }

	public interface IAdapter
	{
		int Count { get; }
		Java.Lang.Object GetItem (int position);
		long GetItemId (int position);
		View GetView (int position, View convertView, ViewGroup parent);
	}

	public interface IListAdapter : IAdapter { }

	public interface ISpinnerAdapter : IAdapter
	{
		View GetDropDownView (int position, View convertView, ViewGroup parent);
	}

	public interface IFilterable
	{
		Filter Filter { get; }
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		internal event Action Changed;

		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem (int position);
		public abstract long GetItemId (int position);
		public abstract View GetView (int position, View convertView, ViewGroup parent);
		public virtual View GetDropDownView (int position, View convertView, ViewGroup parent) => GetView (position, convertView, parent);
		public void NotifyDataSetChanged () => Changed?.Invoke ();
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }
		public override Java.Lang.Object GetItem (int position) => Wrap (this[position]);

		internal static Java.Lang.Object Wrap (object item) => item as Java.Lang.Object ?? (item == null ? null : new Java.Lang.String (item.ToString ()));
	}

	/// <summary>Items shown as text in a TextView from the given layout (the layout's root or its android:id/text1).</summary>
	public class ArrayAdapter<T> : BaseAdapter<T>
	{
		readonly int resource;
		int dropDownResource;
		readonly List<T> objects;

		public ArrayAdapter (Context context, int textViewResourceId) : this (context, textViewResourceId, new List<T> ()) { }
		/// <summary>
		/// The array is copied into a growable list here, so Add and Clear work on it. On Android
		/// this constructor wraps the array as a fixed-size list, and Add throws
		/// UnsupportedOperationException.
		/// </summary>
		public ArrayAdapter (Context context, int textViewResourceId, T[] objects) : this (context, textViewResourceId, objects.ToList ()) { }
		public ArrayAdapter (Context context, int textViewResourceId, IList<T> objects)
		{
			Context = context;
			resource = dropDownResource = textViewResourceId;
			this.objects = objects as List<T> ?? objects.ToList ();
		}

		public Context Context { get; }
		public override int Count => objects.Count;
		public override T this[int position] => objects[position];
		public new T GetItem (int position) => objects[position];
		public override long GetItemId (int position) => position;
		public int GetPosition (T item) => objects.IndexOf (item);
		public void Add (T item) { objects.Add (item); NotifyDataSetChanged (); }
		public void Clear () { objects.Clear (); NotifyDataSetChanged (); }
		public void SetDropDownViewResource (int resource) => dropDownResource = resource;

		public override View GetView (int position, View convertView, ViewGroup parent) => CreateView (position, convertView, parent, resource);
		public override View GetDropDownView (int position, View convertView, ViewGroup parent) => CreateView (position, convertView, parent, dropDownResource);

		View CreateView (int position, View convertView, ViewGroup parent, int layout)
		{
			var view = convertView ?? LayoutInflater.From (Context).Inflate (layout, parent, false);
			// If the layout's root is not a TextView, this falls back to its android:id/text1
			// child. Android, given only a layout resource, requires the root itself to be the
			// TextView.
			var text = view as TextView ?? view.FindViewById<TextView> (Android.Resource.Id.Text1)
				?? throw new Java.Lang.IllegalStateException ("ArrayAdapter requires the resource ID to be a TextView");
			text.Text = objects[position]?.ToString ();
			return view;
		}
	}

	public class ArrayAdapter : ArrayAdapter<Java.Lang.Object>
	{
		public ArrayAdapter (Context context, int textViewResourceId) : base (context, textViewResourceId) { }
		public ArrayAdapter (Context context, int textViewResourceId, System.Collections.IList objects)
			: base (context, textViewResourceId, objects.Cast<object> ().Select (BaseAdapter<object>.Wrap).ToList ()) { }
	}

	public class FilterResults : Java.Lang.Object
	{
		public int Count { get; set; }
		public Java.Lang.Object Values { get; set; }
	}

	/// <summary>Filters on a worker and publishes on the UI queue, as Android does.</summary>
	public abstract class Filter : Java.Lang.Object
	{
		protected abstract FilterResults PerformFiltering (Java.Lang.ICharSequence constraint);
		protected abstract void PublishResults (Java.Lang.ICharSequence constraint, FilterResults results);

		/// <summary>
		/// PerformFiltering runs at once on the calling thread in this stub, unlike Android, which
		/// runs it on a worker thread.
		/// </summary>
		public void InvokeFilter (Java.Lang.ICharSequence constraint)
		{
			var results = PerformFiltering (constraint);
			Android.App.UiQueue.Post (() => PublishResults (constraint, results));
		}

		public void InvokeFilter (string constraint) => InvokeFilter (constraint == null ? null : new Java.Lang.String (constraint));
	}

	/// <summary>A view whose children come from an adapter.</summary>
	public abstract class AdapterView : ViewGroup
	{
		public const int InvalidPosition = -1;

		protected AdapterView (Context context) : base (context) { }
		protected AdapterView (Context context, IAttributeSet attrs) : base (context, attrs) { }
		protected AdapterView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		internal abstract IAdapter RawAdapter { get; }
		public event EventHandler<ItemClickEventArgs> ItemClick;
		public event EventHandler<ItemSelectedEventArgs> ItemSelected;
		public IOnItemClickListener OnItemClickListener { get; set; }

		public Java.Lang.Object GetItemAtPosition (int position) => position < 0 || RawAdapter == null || position >= RawAdapter.Count ? null : RawAdapter.GetItem (position);

		/// <summary>Raises the item-click handlers, as a tap on the item does.</summary>
		public virtual bool PerformItemClick (View view, int position, long id)
		{
			bool handled = false;
			if (OnItemClickListener != null) {
				OnItemClickListener.OnItemClick (this, view, position, id);
				handled = true;
			}
			if (ItemClick != null) {
				ItemClick (this, new ItemClickEventArgs (this, view, position, id));
				handled = true;
			}
			return handled;
		}

		/// <summary>
		/// A negative position raises nothing here, whereas Android calls onNothingSelected.
		/// </summary>
		internal void RaiseItemSelected (View view, int position, long id)
		{
			if (position >= 0)
				ItemSelected?.Invoke (this, new ItemSelectedEventArgs (this, view, position, id));
		}

		public interface IOnItemClickListener
		{
			void OnItemClick (AdapterView parent, View view, int position, long id);
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs (AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		public class ItemSelectedEventArgs : EventArgs
		{
			public ItemSelectedEventArgs (AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

	}

	public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
	{
		T adapter;

		protected AdapterView (Context context) : base (context) { }
		protected AdapterView (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public virtual T Adapter {
			get => adapter;
			set {
				if (adapter is BaseAdapter old)
					old.Changed -= OnDataChanged;
				adapter = value;
				if (adapter is BaseAdapter b)
					b.Changed += OnDataChanged;
				OnDataChanged ();
			}
		}

		internal override IAdapter RawAdapter => adapter;
		internal abstract void OnDataChanged ();
	}

	/// <summary>A list: one child view per adapter item.</summary>
	public class ListView : AdapterView<IListAdapter>
	{
		readonly HashSet<int> checkedPositions = new HashSet<int> ();

		public ListView (Context context) : base (context) { }
		public ListView (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public ChoiceMode ChoiceMode { get; set; }
		public Drawable Divider { get; set; }
		public int DividerHeight { get; set; } = 1;
		public int CheckedItemPosition => ChoiceMode == ChoiceMode.Single && checkedPositions.Count == 1 ? checkedPositions.First () : InvalidPosition;

		public void SetItemChecked (int position, bool value)
		{
			if (ChoiceMode == ChoiceMode.None)
				return;
			if (value && ChoiceMode == ChoiceMode.Single)
				checkedPositions.Clear ();
			if (value)
				checkedPositions.Add (position);
			else
				checkedPositions.Remove (position);
			if (GetChildAt (position) is CheckedTextView text)
				text.Checked = value;
		}

		/// <summary>A tap on an item checks it (in a choice mode) and raises the click handlers.</summary>
		public override bool PerformItemClick (View view, int position, long id)
		{
			if (ChoiceMode == ChoiceMode.Single)
				SetItemChecked (position, true);
			else if (ChoiceMode == ChoiceMode.Multiple)
				SetItemChecked (position, !checkedPositions.Contains (position));
			return base.PerformItemClick (view, position, id) || ChoiceMode != ChoiceMode.None;
		}

		int pressedPosition = InvalidPosition;

		/// <summary>As Android's AbsListView, the list takes every touch that its items leave: a press and release on one item clicks it.</summary>
		public override bool OnTouchEvent (MotionEvent e)
		{
			if (!Enabled)
				return Clickable || LongClickable;
			int position = InvalidPosition;
			for (int i = 0; i < ChildCount; i++)
				if (e.GetY () >= GetChildAt (i).Top && e.GetY () < GetChildAt (i).Bottom)
					position = i;
			// The child index is taken as the item position, and the position is also passed as
			// the item id. Android passes the adapter's GetItemId for that position.
			if (e.ActionMasked == MotionEventActions.Down)
				pressedPosition = position;
			else if (e.ActionMasked == MotionEventActions.Up && position >= 0 && position == pressedPosition)
				PerformItemClick (GetChildAt (position), position, position);
			return true;
		}

		/// <summary>
		/// This builds a child for every item and never passes a convertView. Android's ListView
		/// inflates only the rows on screen and recycles them.
		/// </summary>
		internal override void OnDataChanged ()
		{
			RemoveAllViews ();
			var adapter = Adapter;
			if (adapter == null)
				return;
			for (int i = 0; i < adapter.Count; i++) {
				var item = adapter.GetView (i, null, this);
				if (item.Parent == null)
					AddView (item, new LayoutParams (LayoutParams.MatchParent, LayoutParams.WrapContent));
			}
		}

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			int h = 0, w = 0;
			for (int i = 0; i < ChildCount; i++) {
				var child = GetChildAt (i);
				child.Measure (GetChildMeasureSpec (widthMeasureSpec, PaddingLeft + PaddingRight, LayoutParams.MatchParent), MeasureSpec.MakeMeasureSpec (0, MeasureSpecMode.Unspecified));
				// A divider is counted after every row, the last one included, whereas Android
				// counts one only between rows.
				h += child.MeasuredHeight + DividerHeight;
				w = Math.Max (w, child.MeasuredWidth);
			}
			SetMeasuredDimension (ResolveSize (w + PaddingLeft + PaddingRight, widthMeasureSpec), ResolveSize (h + PaddingTop + PaddingBottom, heightMeasureSpec));
		}

		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
			int top = PaddingTop;
			for (int i = 0; i < ChildCount; i++) {
				var child = GetChildAt (i);
				child.Layout (PaddingLeft, top, r - l - PaddingRight, top + child.MeasuredHeight);
				top += child.MeasuredHeight + DividerHeight;
			}
		}
	}

	/// <summary>Shows the selected item; a change of selection raises ItemSelected after the next layout, as Android does.</summary>
	public class Spinner : AdapterView<ISpinnerAdapter>
	{
		int selected = InvalidPosition, reported = int.MinValue;
		bool checkPosted;

		public Spinner (Context context) : base (context) { }
		public Spinner (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public int SelectedItemPosition => selected;
		public Java.Lang.Object SelectedItem => GetItemAtPosition (selected);
		public GravityFlags Gravity { get; private set; }
		public void SetGravity (GravityFlags gravity) => Gravity = gravity;
		/// <summary>
		/// This is ignored in this stub, whereas Android sets the background of the drop-down
		/// popup.
		/// </summary>
		public void SetPopupBackgroundResource (int resId) { }

		public void SetSelection (int position) => SetSelection (position, false);

		public void SetSelection (int position, bool animate)
		{
			if (Adapter == null || position < 0 || position >= Adapter.Count)
				return;
			selected = position;
			ShowSelected ();
		}

		internal override void OnDataChanged ()
		{
			int count = Adapter?.Count ?? 0;
			selected = count == 0 ? InvalidPosition : Math.Max (0, Math.Min (selected, count - 1));
			ShowSelected ();
		}

		void ShowSelected ()
		{
			RemoveAllViews ();
			if (selected >= 0) {
				var view = Adapter.GetView (selected, null, this);
				if (view.Parent == null)
					AddView (view, new LayoutParams (LayoutParams.MatchParent, LayoutParams.WrapContent));
			}
			RequestLayout ();
		}

		/// <summary>As on Android, a new selection is reported after the layout pass that shows it.</summary>
		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
			base.OnLayout (changed, l, t, r, b);
			if (checkPosted || reported == selected)
				return;
			checkPosted = true;
			Android.App.UiQueue.Post (() => {
				checkPosted = false;
				if (reported == selected)
					return;
				reported = selected;
				RaiseItemSelected (GetChildAt (0), selected, selected);
			});
		}
	}
}
