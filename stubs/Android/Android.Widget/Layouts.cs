// Stand-in for the Android platform (Android.Widget layouts, images, scroll views, popups): not the real Android; see README.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public enum Orientation { Horizontal = 0, Vertical = 1 }

	public enum LayoutRules { LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignBaseline = 4, AlignLeft = 5, AlignTop = 6, AlignRight = 7, AlignBottom = 8, AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12, CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15 }

	/// <summary>Children in a row or a column; weights share the space left.</summary>
	public class LinearLayout : ViewGroup
	{
		public LinearLayout (Context context) : base (context) { }
		public LinearLayout (Context context, IAttributeSet attrs) : this (context, attrs, 0) { }
		public LinearLayout (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr)
		{
			// Only android:orientation is read here; Android also reads gravity, weightSum and
			// baselineAligned from the attributes.
			if ((attrs as XmlAttributeSet)?.Android ("orientation") == "vertical")
				Orientation = Orientation.Vertical;
		}
		public LinearLayout (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this (context, attrs, defStyleAttr) { }
		protected LinearLayout (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		public Orientation Orientation { get; set; }
		public float WeightSum { get; set; } = -1;
		public GravityFlags Gravity { get; private set; }
		public void SetGravity (GravityFlags gravity) => Gravity = gravity;
		public void SetHorizontalGravity (GravityFlags horizontalGravity) => Gravity = (Gravity & ~GravityFlags.FillHorizontal) | (horizontalGravity & GravityFlags.FillHorizontal);

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams () => Orientation == Orientation.Horizontal
			? new LayoutParams (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
			: new LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
		public override ViewGroup.LayoutParams GenerateLayoutParams (IAttributeSet attrs) => new LayoutParams (Context, attrs);
		protected override bool CheckLayoutParams (ViewGroup.LayoutParams p) => p is LayoutParams;
		protected override ViewGroup.LayoutParams GenerateLayoutParams (ViewGroup.LayoutParams p) => new LayoutParams (p);

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			bool vertical = Orientation == Orientation.Vertical;
			int total = 0, cross = 0;
			float weights = 0;
			foreach (var child in Children) {
				if (child.Visibility == ViewStates.Gone)
					continue;
				var lp = child.LayoutParameters as LayoutParams;
				if (lp != null && lp.Weight > 0)
					weights += lp.Weight;
				MeasureChildWithMargins (child, widthMeasureSpec, vertical ? 0 : total, heightMeasureSpec, vertical ? total : 0);
				var m = child.LayoutParameters as MarginLayoutParams;
				total += (vertical ? child.MeasuredHeight + (m?.TopMargin + m?.BottomMargin ?? 0) : child.MeasuredWidth + (m?.LeftMargin + m?.RightMargin ?? 0));
				cross = Math.Max (cross, vertical ? child.MeasuredWidth + (m?.LeftMargin + m?.RightMargin ?? 0) : child.MeasuredHeight + (m?.TopMargin + m?.BottomMargin ?? 0));
			}
			int mainSpec = vertical ? heightMeasureSpec : widthMeasureSpec;
			if (weights > 0 && MeasureSpec.GetMode (mainSpec) != MeasureSpecMode.Unspecified) {
				int space = MeasureSpec.GetSize (mainSpec) - (vertical ? PaddingTop + PaddingBottom : PaddingLeft + PaddingRight) - total;
				float sum = WeightSum > 0 ? WeightSum : weights;
				foreach (var child in Children) {
					var lp = child.LayoutParameters as LayoutParams;
					if (child.Visibility == ViewStates.Gone || lp == null || lp.Weight <= 0)
						continue;
					int extra = (int) (space * lp.Weight / sum);
					int size = Math.Max (0, (vertical ? child.MeasuredHeight : child.MeasuredWidth) + extra);
					if (vertical)
						child.Measure (GetChildMeasureSpec (widthMeasureSpec, PaddingLeft + PaddingRight + lp.LeftMargin + lp.RightMargin, lp.Width), MeasureSpec.MakeMeasureSpec (size, MeasureSpecMode.Exactly));
					else
						child.Measure (MeasureSpec.MakeMeasureSpec (size, MeasureSpecMode.Exactly), GetChildMeasureSpec (heightMeasureSpec, PaddingTop + PaddingBottom + lp.TopMargin + lp.BottomMargin, lp.Height));
					total += extra;
				}
			}
			int w = vertical ? cross : total, h = vertical ? total : cross;
			SetMeasuredDimension (ResolveSize (Math.Max (MinimumWidth, w + PaddingLeft + PaddingRight), widthMeasureSpec),
				ResolveSize (Math.Max (MinimumHeight, h + PaddingTop + PaddingBottom), heightMeasureSpec));
		}

		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
			bool vertical = Orientation == Orientation.Vertical;
			int pos = vertical ? PaddingTop : PaddingLeft;
			foreach (var child in Children) {
				if (child.Visibility == ViewStates.Gone)
					continue;
				var m = child.LayoutParameters as MarginLayoutParams;
				var g = (child.LayoutParameters as LayoutParams)?.Gravity ?? GravityFlags.NoGravity;
				if (g == GravityFlags.NoGravity)
					g = Gravity;
				if (vertical) {
					int left = PaddingLeft + (m?.LeftMargin ?? 0);
					// Centring here ignores padding and margins, and the layout's own Gravity only
					// gives each child a default on the cross axis. Android centres within the
					// padded space, offset by the margins, and also uses the layout's Gravity to
					// shift the whole run of children along the main axis.
					if ((g & GravityFlags.FillHorizontal) == GravityFlags.CenterHorizontal)
						left = (Width - child.MeasuredWidth) / 2;
					else if ((g & GravityFlags.FillHorizontal) == GravityFlags.Right)
						left = Width - PaddingRight - (m?.RightMargin ?? 0) - child.MeasuredWidth;
					pos += m?.TopMargin ?? 0;
					child.Layout (left, pos, left + child.MeasuredWidth, pos + child.MeasuredHeight);
					pos += child.MeasuredHeight + (m?.BottomMargin ?? 0);
				} else {
					int top = PaddingTop + (m?.TopMargin ?? 0);
					if ((g & GravityFlags.FillVertical) == GravityFlags.CenterVertical)
						top = (Height - child.MeasuredHeight) / 2;
					else if ((g & GravityFlags.FillVertical) == GravityFlags.Bottom)
						top = Height - PaddingBottom - (m?.BottomMargin ?? 0) - child.MeasuredHeight;
					pos += m?.LeftMargin ?? 0;
					child.Layout (pos, top, pos + child.MeasuredWidth, top + child.MeasuredHeight);
					pos += child.MeasuredWidth + (m?.RightMargin ?? 0);
				}
			}
		}

		public new class LayoutParams : ViewGroup.MarginLayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height) { }
			public LayoutParams (int width, int height, float weight) : base (width, height) { Weight = weight; }
			public LayoutParams (ViewGroup.LayoutParams p) : base (p) { }
			public LayoutParams (Context c, IAttributeSet attrs) : base (c, attrs)
			{
				var x = attrs as XmlAttributeSet;
				// Only layout_weight is read, whereas Android also reads layout_gravity here.
				if (x?.Android ("layout_weight") is string weight)
					Weight = float.Parse (weight, System.Globalization.CultureInfo.InvariantCulture);
			}

			public float Weight { get; set; }
			public GravityFlags Gravity { get; set; } = GravityFlags.NoGravity;
		}
	}

	/// <summary>Children placed by their rules (parent edges, centre, beside, above or below a sibling, aligned with one), each
	/// after the siblings that it is placed against.</summary>
	public class RelativeLayout : ViewGroup
	{
		public const int True = -1;

		public RelativeLayout (Context context) : base (context) { }
		public RelativeLayout (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public RelativeLayout (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }
		public RelativeLayout (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base (context, attrs, defStyleAttr) { }
		protected RelativeLayout (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		/// <summary>
		/// This is stored but never used to place children here, whereas Android's RelativeLayout
		/// uses it to shift its children.
		/// </summary>
		public GravityFlags Gravity { get; private set; }
		public void SetGravity (GravityFlags gravity) => Gravity = gravity;
		public void SetHorizontalGravity (GravityFlags horizontalGravity) => Gravity = (Gravity & ~GravityFlags.FillHorizontal) | (horizontalGravity & GravityFlags.FillHorizontal);

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams () => new LayoutParams (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
		public override ViewGroup.LayoutParams GenerateLayoutParams (IAttributeSet attrs) => new LayoutParams (Context, attrs);
		protected override bool CheckLayoutParams (ViewGroup.LayoutParams p) => p is LayoutParams;
		protected override ViewGroup.LayoutParams GenerateLayoutParams (ViewGroup.LayoutParams p) => new LayoutParams (p);

		// As Android's RelativeLayout does, a match_parent child is measured to all the room the layout is offered,
		// and the layout takes that room with it; otherwise it wraps the children as they are placed.
		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			widthMeasureSpec = Fill (widthMeasureSpec, true);
			heightMeasureSpec = Fill (heightMeasureSpec, false);
			int right = 0, bottom = 0;
			foreach (var (child, place) in Place (widthMeasureSpec, heightMeasureSpec, true)) {
				var m = child.LayoutParameters as MarginLayoutParams;
				right = Math.Max (right, place.Right + (m?.RightMargin ?? 0));
				bottom = Math.Max (bottom, place.Bottom + (m?.BottomMargin ?? 0));
			}
			SetMeasuredDimension (ResolveSize (Math.Max (MinimumWidth, right + PaddingRight), widthMeasureSpec),
				ResolveSize (Math.Max (MinimumHeight, bottom + PaddingBottom), heightMeasureSpec));
		}

		int Fill (int spec, bool width)
		{
			if (MeasureSpec.GetMode (spec) != MeasureSpecMode.AtMost)
				return spec;
			foreach (var child in Children)
				if (child.Visibility != ViewStates.Gone && (width ? child.LayoutParameters?.Width : child.LayoutParameters?.Height) == ViewGroup.LayoutParams.MatchParent)
					return MeasureSpec.MakeMeasureSpec (MeasureSpec.GetSize (spec), MeasureSpecMode.Exactly);
			return spec;
		}

		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
			var exactly = MeasureSpecMode.Exactly;
			foreach (var (child, place) in Place (MeasureSpec.MakeMeasureSpec (r - l, exactly), MeasureSpec.MakeMeasureSpec (b - t, exactly), false))
				child.Layout (place.Left, place.Top, place.Right, place.Bottom);
		}

		static readonly LayoutRules[] anchorRules = { LayoutRules.LeftOf, LayoutRules.RightOf, LayoutRules.Above, LayoutRules.Below, LayoutRules.AlignLeft, LayoutRules.AlignTop, LayoutRules.AlignRight, LayoutRules.AlignBottom };

		/// <summary>Where each shown child goes, each after the siblings it is placed against: its edges come from its rules; an
		/// edge that no rule sets follows from its size (when measuring, the room between the edges sets the child's spec).</summary>
		List<(View, Rect)> Place (int widthSpec, int heightSpec, bool measure)
		{
			var pending = new List<View> ();
			foreach (var child in Children)
				if (child.Visibility != ViewStates.Gone)
					pending.Add (child);
			var placed = new Dictionary<int, Rect> ();
			var places = new List<(View, Rect)> ();
			while (pending.Count > 0) {
				// When every pending child still waits on another, the first one is taken anyway;
				// Android throws IllegalStateException for circular dependencies.
				var child = pending.Find (c => !pending.Exists (o => o != c && o.Id != -1 && Array.Exists (anchorRules, rule => (c.LayoutParameters as LayoutParams)?.Anchor (rule) == o.Id))) ?? pending[0];
				pending.Remove (child);
				var lp = child.LayoutParameters as LayoutParams ?? new LayoutParams (child.LayoutParameters ?? GenerateDefaultLayoutParams ());
				var (left, right) = Edges (child, lp, placed, widthSpec, true, measure);
				var (top, bottom) = Edges (child, lp, placed, heightSpec, false, measure);
				var place = new Rect (left, top, right, bottom);
				places.Add ((child, place));
				if (child.Id != -1)
					placed[child.Id] = place;
			}
			return places;
		}

		/// <summary>The child's start and end along one axis; measures the child first when asked.</summary>
		(int, int) Edges (View child, LayoutParams lp, Dictionary<int, Rect> placed, int spec, bool horizontal, bool measure)
		{
			const int unset = int.MinValue;
			int size = MeasureSpec.GetMode (spec) == MeasureSpecMode.Unspecified ? -1 : MeasureSpec.GetSize (spec);
			int padStart = horizontal ? PaddingLeft : PaddingTop, padEnd = horizontal ? PaddingRight : PaddingBottom;
			int marginStart = horizontal ? lp.LeftMargin : lp.TopMargin, marginEnd = horizontal ? lp.RightMargin : lp.BottomMargin;
			int start = unset, end = unset;
			// AlignBaseline is never applied in this stub, unlike Android, which lines the child's
			// baseline up with the anchor's.
			if (placed.TryGetValue (lp.Anchor (horizontal ? LayoutRules.RightOf : LayoutRules.Below), out var a))
				start = (horizontal ? a.Right : a.Bottom) + marginStart;
			if (placed.TryGetValue (lp.Anchor (horizontal ? LayoutRules.LeftOf : LayoutRules.Above), out a))
				end = (horizontal ? a.Left : a.Top) - marginEnd;
			if (placed.TryGetValue (lp.Anchor (horizontal ? LayoutRules.AlignLeft : LayoutRules.AlignTop), out a))
				start = (horizontal ? a.Left : a.Top) + marginStart;
			if (placed.TryGetValue (lp.Anchor (horizontal ? LayoutRules.AlignRight : LayoutRules.AlignBottom), out a))
				end = (horizontal ? a.Right : a.Bottom) - marginEnd;
			if (lp.Has (horizontal ? LayoutRules.AlignParentLeft : LayoutRules.AlignParentTop))
				start = padStart + marginStart;
			if (lp.Has (horizontal ? LayoutRules.AlignParentRight : LayoutRules.AlignParentBottom) && size >= 0)
				end = size - padEnd - marginEnd;
			bool wrap = MeasureSpec.GetMode (spec) != MeasureSpecMode.Exactly;
			if (measure) {
				int room = Math.Max (0, (end != unset ? end : size - padEnd - marginEnd) - (start != unset ? start : padStart + marginStart));
				int dimension = horizontal ? lp.Width : lp.Height;
				int childSpec = size < 0 ? MeasureSpec.MakeMeasureSpec (Math.Max (0, dimension), dimension >= 0 ? MeasureSpecMode.Exactly : MeasureSpecMode.Unspecified)
					: start != unset && end != unset || dimension == ViewGroup.LayoutParams.MatchParent ? MeasureSpec.MakeMeasureSpec (room, MeasureSpecMode.Exactly)
					: dimension >= 0 ? MeasureSpec.MakeMeasureSpec (dimension, MeasureSpecMode.Exactly) : MeasureSpec.MakeMeasureSpec (room, MeasureSpecMode.AtMost);
				if (horizontal)
					child.Measure (childSpec, MeasureSpec.MakeMeasureSpec (0, MeasureSpecMode.Unspecified));
				else
					child.Measure (MeasureSpec.MakeMeasureSpec (child.MeasuredWidth, MeasureSpecMode.Exactly), childSpec);
			}
			int length = horizontal ? child.MeasuredWidth : child.MeasuredHeight;
			if (start == unset && end != unset)
				start = end - length;
			else if (start == unset)
				start = (lp.Has (LayoutRules.CenterInParent) || lp.Has (horizontal ? LayoutRules.CenterHorizontal : LayoutRules.CenterVertical)) && !(measure && wrap) && size >= 0
					? (size - length) / 2 : padStart + marginStart;
			return (start, start + length);
		}

		public new class LayoutParams : ViewGroup.MarginLayoutParams
		{
			readonly Dictionary<LayoutRules, int> rules = new Dictionary<LayoutRules, int> ();

			public LayoutParams (int w, int h) : base (w, h) { }
			public LayoutParams (ViewGroup.LayoutParams source) : base (source) { }
			public LayoutParams (Context c, IAttributeSet attrs) : base (c, attrs)
			{
				if (!(attrs is XmlAttributeSet x))
					return;
				foreach (LayoutRules rule in Enum.GetValues (typeof (LayoutRules))) {
					var name = "layout_" + char.ToLowerInvariant (rule.ToString ()[0]) + rule.ToString ().Substring (1);
					if (rule == LayoutRules.LeftOf || rule == LayoutRules.RightOf)
						name = "layout_to" + rule;
					var value = x.Android (name);
					if (value == "true")
						rules[rule] = True;
					else if (value != null && value.StartsWith ("@", StringComparison.Ordinal))
						rules[rule] = Android.Content.Res.ResourceTable.FromReference (value, 0);
				}
			}

			public void AddRule (LayoutRules verb) => rules[verb] = True;
			public void AddRule (LayoutRules verb, int subject) => rules[verb] = subject;

			internal bool Has (LayoutRules rule) => rules.TryGetValue (rule, out var v) && v != 0;
			internal int Anchor (LayoutRules rule) => rules.TryGetValue (rule, out var v) && v != True ? v : int.MinValue;
		}
	}

	/// <summary>Children stacked, placed by their gravity.</summary>
	public class FrameLayout : ViewGroup
	{
		public FrameLayout (Context context) : base (context) { }
		public FrameLayout (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public FrameLayout (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }
		protected FrameLayout (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams () => new LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
		public override ViewGroup.LayoutParams GenerateLayoutParams (IAttributeSet attrs) => new LayoutParams (Context, attrs);
		protected override bool CheckLayoutParams (ViewGroup.LayoutParams p) => p is LayoutParams;
		protected override ViewGroup.LayoutParams GenerateLayoutParams (ViewGroup.LayoutParams p) => new LayoutParams (p);

		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
			foreach (var child in Children) {
				if (child.Visibility == ViewStates.Gone)
					continue;
				var lp = child.LayoutParameters as LayoutParams;
				var m = child.LayoutParameters as MarginLayoutParams;
				var g = lp?.Gravity ?? GravityFlags.NoGravity;
				int left = PaddingLeft + (m?.LeftMargin ?? 0), top = PaddingTop + (m?.TopMargin ?? 0);
				// Centring here ignores padding and margins, whereas Android centres within the
				// padded space and offsets by the margins.
				if ((g & GravityFlags.FillHorizontal) == GravityFlags.CenterHorizontal)
					left = (r - l - child.MeasuredWidth) / 2;
				else if ((g & GravityFlags.FillHorizontal) == GravityFlags.Right)
					left = r - l - PaddingRight - (m?.RightMargin ?? 0) - child.MeasuredWidth;
				if ((g & GravityFlags.FillVertical) == GravityFlags.CenterVertical)
					top = (b - t - child.MeasuredHeight) / 2;
				else if ((g & GravityFlags.FillVertical) == GravityFlags.Bottom)
					top = b - t - PaddingBottom - (m?.BottomMargin ?? 0) - child.MeasuredHeight;
				child.Layout (left, top, left + child.MeasuredWidth, top + child.MeasuredHeight);
			}
		}

		public new class LayoutParams : ViewGroup.MarginLayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height) { }
			public LayoutParams (int width, int height, GravityFlags gravity) : base (width, height) { Gravity = gravity; }
			public LayoutParams (ViewGroup.LayoutParams source) : base (source) { }
			/// <summary>
			/// layout_gravity is not read from the attributes here, unlike Android.
			/// </summary>
			public LayoutParams (Context c, IAttributeSet attrs) : base (c, attrs) { }
			public GravityFlags Gravity { get; set; } = GravityFlags.NoGravity;
		}
	}

	/// <summary>A frame whose child may be taller than it; ScrollTo moves the content.</summary>
	public class ScrollView : FrameLayout
	{
		public ScrollView (Context context) : base (context) { }
		public ScrollView (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public int ScrollX { get; private set; }
		public int ScrollY { get; private set; }
		/// <summary>
		/// Only a negative y is clamped here; Android's ScrollView clamps both values to the
		/// child's scroll range.
		/// </summary>
		public void ScrollTo (int x, int y) { ScrollX = x; ScrollY = Math.Max (0, y); }

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure (widthMeasureSpec, heightMeasureSpec);
			foreach (var child in Children)
				child.Measure (GetChildMeasureSpec (widthMeasureSpec, PaddingLeft + PaddingRight, child.LayoutParameters?.Width ?? ViewGroup.LayoutParams.MatchParent),
					MeasureSpec.MakeMeasureSpec (0, MeasureSpecMode.Unspecified));
		}
	}

	/// <summary>Shows a drawable.</summary>
	public class ImageView : View
	{
		public ImageView (Context context) : base (context) { }
		public ImageView (Context context, IAttributeSet attrs) : this (context, attrs, 0) { }
		public ImageView (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr)
		{
			// Only android:src is read, whereas Android also reads scaleType and adjustViewBounds.
			var src = (attrs as XmlAttributeSet)?.Android ("src");
			if (src != null)
				Drawable = Drawable.FromResourceOrNull (Android.Content.Res.ResourceTable.FromReference (src, 0));
		}
		protected ImageView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		public Drawable Drawable { get; private set; }
		public bool AdjustViewBounds { get; private set; }
		public void SetAdjustViewBounds (bool adjustViewBounds) => AdjustViewBounds = adjustViewBounds;
		public void SetImageResource (int resId) => Drawable = Drawable.FromResourceOrNull (resId);
		public void SetImageDrawable (Drawable drawable) => Drawable = drawable;
		public void SetImageBitmap (Bitmap bm) => Drawable = new BitmapDrawable (bm);
		public void SetScaleType (ScaleType scaleType) => this.scaleType = scaleType;
		ScaleType scaleType = ScaleType.FitCenter;

		internal override bool WrapsContent => true;
		internal override int SuggestedWidth () => PaddingLeft + PaddingRight + Math.Max (0, Drawable?.IntrinsicWidth ?? 0);
		internal override int SuggestedHeight () => PaddingTop + PaddingBottom + Math.Max (0, Drawable?.IntrinsicHeight ?? 0);

		/// <summary>
		/// The drawable is stretched to the padded bounds whatever the scale type, as FitXy would
		/// do. Android's default FitCenter keeps the aspect ratio, and AdjustViewBounds, which
		/// Android uses when measuring, has no effect here.
		/// </summary>
		protected override void OnDraw (Canvas canvas)
		{
			if (Drawable == null)
				return;
			Drawable.SetBounds (PaddingLeft, PaddingTop, Width - PaddingRight, Height - PaddingBottom);
			Drawable.Draw (canvas);
		}

		public sealed class ScaleType : Java.Lang.Object
		{
			readonly string name;
			ScaleType (string name) { this.name = name; }
			public static readonly ScaleType Center = new ScaleType ("CENTER");
			public static readonly ScaleType CenterCrop = new ScaleType ("CENTER_CROP");
			public static readonly ScaleType CenterInside = new ScaleType ("CENTER_INSIDE");
			public static readonly ScaleType FitCenter = new ScaleType ("FIT_CENTER");
			public static readonly ScaleType FitXy = new ScaleType ("FIT_XY");
			public override string ToString () => name;
		}
	}

	public class ImageButton : ImageView
	{
		public ImageButton (Context context) : base (context) { Clickable = true; }
		public ImageButton (Context context, IAttributeSet attrs) : base (context, attrs) { Clickable = true; }
	}

	public class ProgressBar : View
	{
		public ProgressBar (Context context) : base (context) { }
		public ProgressBar (Context context, IAttributeSet attrs) : base (context, attrs) { }
		internal override bool WrapsContent => true;

		public bool Indeterminate { get; set; }
		public int Max { get; set; } = 100;
		/// <summary>
		/// There is no clamping to 0..Max here, whereas Android's ProgressBar clamps the value it
		/// is given.
		/// </summary>
		public virtual int Progress { get; set; }
		public Drawable ProgressDrawable { get; set; } = new ColorDrawable (Color.Gray);
	}

	public class SeekBar : ProgressBar
	{
		int progress;

		public SeekBar (Context context) : base (context) { }
		public SeekBar (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
		public Drawable Thumb { get; set; } = new ColorDrawable (Color.Gray);

		public override int Progress {
			get => progress;
			set => SetProgress (value, false);
		}

		/// <summary>Android's seek bar is 20 dp high (its style's minHeight and maxHeight).</summary>
		internal override int SuggestedHeight () => PaddingTop + PaddingBottom + (int) (20 * Android.App.Host.Density);

		/// <summary>A touch or a drag along the bar moves the thumb there, as the user does (Android's AbsSeekBar).</summary>
		public override bool OnTouchEvent (MotionEvent e)
		{
			int track = Width - PaddingLeft - PaddingRight;
			if (!Enabled || track <= 0)
				return false;
			SetProgress ((int) Math.Round ((e.GetX () - PaddingLeft) * Max / (double) track), true);
			return true;
		}

		/// <summary>Moves the thumb as the user does (fromUser true).</summary>
		public void SetProgress (int value, bool fromUser)
		{
			// Android's two-argument SetProgress takes an animate flag and reports FromUser as
			// false; here the flag is passed as FromUser.
			value = Math.Max (0, Math.Min (Max, value));
			if (value == progress)
				return;
			progress = value;
			ProgressChanged?.Invoke (this, new ProgressChangedEventArgs (this, value, fromUser));
		}

		public class ProgressChangedEventArgs : EventArgs
		{
			public ProgressChangedEventArgs (SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
			public SeekBar SeekBar { get; }
			public int Progress { get; }
			public bool FromUser { get; }
		}
	}

	public class TimePicker : FrameLayout
	{
		public TimePicker (Context context) : base (context) { }
		public TimePicker (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public int Hour { get; set; }
		public int Minute { get; set; }
		public Java.Lang.Integer CurrentHour { get => new Java.Lang.Integer (Hour); set => Hour = value.IntValue (); }
		public Java.Lang.Integer CurrentMinute { get => new Java.Lang.Integer (Minute); set => Minute = value.IntValue (); }
	}

	/// <summary>A floating view: ShowAtLocation and ShowAsDropDown put it in Host.Popups.</summary>
	public class PopupWindow : Java.Lang.Object
	{
		readonly Android.Views.DecorView decor;

		public PopupWindow (View contentView, int width, int height) : this (contentView, width, height, false) { }
		public PopupWindow (View contentView, int width, int height, bool focusable)
		{
			ContentView = contentView;
			Focusable = focusable;
			decor = new Android.Views.DecorView (contentView.Context) { LayoutParameters = new ViewGroup.LayoutParams (width, height) };
			decor.AddView (contentView, new ViewGroup.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
		}

		public View ContentView { get; }
		internal View Decor => decor;
		public bool Focusable { get; set; }
		public bool OutsideTouchable { get; set; }
		public bool IsShowing { get; private set; }
		public event EventHandler DismissEvent;

		public void SetBackgroundDrawable (Drawable background) => decor.Background = background;

		/// <summary>
		/// The gravity, offsets and anchor are ignored, and the popup is only added to the host
		/// lists. Android places it at the given location or below the anchor.
		/// </summary>
		public void ShowAtLocation (View parent, GravityFlags gravity, int x, int y) => Show ();
		public void ShowAsDropDown (View anchor) => Show ();

		void Show ()
		{
			if (IsShowing)
				return;
			IsShowing = true;
			Android.App.Host.Popups.Add (this);
			Android.App.Host.Windows.Add (this);
			decor.RequestLayout ();
		}

		public void Dismiss ()
		{
			if (!IsShowing)
				return;
			IsShowing = false;
			Android.App.Host.Popups.Remove (this);
			Android.App.Host.Windows.Remove (this);
			DismissEvent?.Invoke (this, EventArgs.Empty);
		}
	}
}
