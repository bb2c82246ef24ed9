// Stand-in for the Android platform (Android.Widget text views and buttons): not the real Android; see README.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	/// <summary>A view that shows text; setting Text raises the text-changed handlers, as on Android.</summary>
	public class TextView : View
	{
		string text = "";
		Color textColor = Color.Black;
		readonly TextPaint paint = new TextPaint { AntiAlias = true };

		public TextView (Context context) : base (context) { paint.TextSize = 14 * Android.App.Host.Density; }
		public TextView (Context context, IAttributeSet attrs) : this (context, attrs, 0) { }
		public TextView (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr)
		{
			paint.TextSize = 14 * Android.App.Host.Density;
			if (!(attrs is XmlAttributeSet x))
				return;
			text = x.Text ("text") ?? "";
			Hint = x.Text ("hint");
			var size = x.Android ("textSize");
			if (size != null)
				paint.TextSize = XmlAttributeSet.Dimension (size);
			if (x.Android ("singleLine") == "true")
				SingleLine = true;
		}
		protected TextView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		public event EventHandler<TextChangedEventArgs> TextChanged;

		public virtual string Text {
			get => text;
			set {
				value = value ?? "";
				var old = text;
				text = value;
				TextChanged?.Invoke (this, new TextChangedEventArgs (value, 0, old.Length, value.Length));
				if (value != old)
					RequestLayout ();
			}
		}

		public string Hint { get; set; }
		public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Left;
		public TextAlignment TextAlignment { get; set; }
		/// <summary>
		/// Setting multiplies by Host.Density, whereas Android treats the value as sp and scales it
		/// by the font-scaled density, so the two differ whenever the font scale is not 1.
		/// </summary>
		public float TextSize { get => paint.TextSize; set => paint.TextSize = value * Android.App.Host.Density; }
		public void SetTextSize (ComplexUnitType unit, float size) => paint.TextSize = TypedValue.ApplyDimension (unit, size, Resources.DisplayMetrics);
		public void SetTextColor (Color color) => textColor = color;
		/// <summary>
		/// Only the list's default color is kept, so state colors such as pressed or disabled never
		/// apply, unlike Android, which picks the color from the view's current state.
		/// </summary>
		public void SetTextColor (Android.Content.Res.ColorStateList colors) => textColor = new Color (colors.DefaultColor);
		public Typeface Typeface => paint.Typeface;
		public void SetTypeface (Typeface tf) => paint.SetTypeface (tf);
		public void SetTypeface (Typeface tf, TypefaceStyle style) => paint.SetTypeface (Typeface.Create (tf, style));
		public TextPaint Paint => paint;
		public PaintFlags PaintFlags { get => paint.Flags; set => paint.Flags = value; }
		public bool SingleLine { get; private set; }
		public void SetSingleLine () => SingleLine = true;
		public void SetSingleLine (bool singleLine) => SingleLine = singleLine;
		public int MaxLines { get; private set; } = int.MaxValue;
		public void SetMaxLines (int maxLines) => MaxLines = maxLines;
		/// <summary>
		/// Only MaxLines is set here, unlike Android, where SetLines fixes both the minimum and the
		/// maximum line count and so also makes short text take that many lines.
		/// </summary>
		public void SetLines (int lines) => MaxLines = lines;
		public void SetMaxWidth (int maxPixels) => MaxWidth = maxPixels;
		public int MaxWidth { get; private set; } = int.MaxValue;
		public void SetMinWidth (int minPixels) => SetMinimumWidth (minPixels);
		public void SetMinHeight (int minPixels) => SetMinimumHeight (minPixels);
		/// <summary>
		/// Counts newline-separated lines capped at MaxLines, with no wrapping to the width;
		/// Android counts the lines of the laid-out text, wrapped lines included.
		/// </summary>
		public int LineCount => SingleLine ? 1 : Math.Min (MaxLines, text.Split ('\n').Length);
		public TextUtils.TruncateAt Ellipsize { get; set; }
		public Android.Text.Method.IMovementMethod MovementMethod { get; set; }
		public InputTypes InputType { get; set; } = InputTypes.ClassText;
		public Drawable[] CompoundDrawables { get; } = new Drawable[4];

		public void SetCompoundDrawablesWithIntrinsicBounds (int left, int top, int right, int bottom)
			=> SetCompoundDrawablesWithIntrinsicBounds (Drawable.FromResourceOrNull (left), Drawable.FromResourceOrNull (top), Drawable.FromResourceOrNull (right), Drawable.FromResourceOrNull (bottom));

		public void SetCompoundDrawablesWithIntrinsicBounds (Drawable left, Drawable top, Drawable right, Drawable bottom)
		{
			CompoundDrawables[0] = left; CompoundDrawables[1] = top; CompoundDrawables[2] = right; CompoundDrawables[3] = bottom;
		}

		string[] Lines () => SingleLine ? new[] { text.Replace ('\n', ' ') } : text.Split ('\n');

		internal override int SuggestedWidth ()
		{
			float w = 0;
			foreach (var line in Lines ())
				w = Math.Max (w, paint.MeasureText (line));
			return Math.Min (MaxWidth, PaddingLeft + PaddingRight + (int) Math.Ceiling (w));
		}

		internal override bool WrapsContent => true;
		internal override int SuggestedHeight () => PaddingTop + PaddingBottom + (int) Math.Ceiling (LineCount * paint.TextSize * 1.2f);

		protected override void OnDraw (Canvas canvas)
		{
			paint.Color = textColor;
			float y = PaddingTop + paint.TextSize;
			foreach (var line in Lines ()) {
				float x = PaddingLeft;
				var horizontal = Gravity & GravityFlags.FillHorizontal;
				if (horizontal == GravityFlags.CenterHorizontal)
					x = (Width - paint.MeasureText (line)) / 2;
				else if (horizontal == GravityFlags.Right)
					x = Width - PaddingRight - paint.MeasureText (line);
				canvas.DrawText (line, x, y, paint);
				y += paint.TextSize * 1.2f;
			}
		}
	}

	/// <summary>A text field: as Android's, it is clickable and focusable in touch mode, so a touch gives it the focus.</summary>
	public class EditText : TextView
	{
		public EditText (Context context) : base (context) { Clickable = Focusable = FocusableInTouchMode = true; }
		public EditText (Context context, IAttributeSet attrs) : base (context, attrs) { Clickable = Focusable = FocusableInTouchMode = true; }
		public EditText (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { Clickable = Focusable = FocusableInTouchMode = true; }
		protected EditText (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		int selection;
		/// <summary>
		/// Any index is stored without a check, unlike Android, which throws
		/// IndexOutOfBoundsException when the index is beyond the text length.
		/// </summary>
		public void SetSelection (int index) => selection = index;
	}

	public class Button : TextView
	{
		public Button (Context context) : base (context) { Clickable = true; }
		public Button (Context context, IAttributeSet attrs) : base (context, attrs) { Clickable = true; }
		public Button (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { Clickable = true; }
		protected Button (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
	}

	/// <summary>A two-state button: a click toggles Checked and raises CheckedChange.</summary>
	public abstract class CompoundButton : Button
	{
		bool isChecked;

		protected CompoundButton (Context context) : base (context) { }
		protected CompoundButton (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			isChecked = (attrs as XmlAttributeSet)?.Android ("checked") == "true";
		}
		protected CompoundButton (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public virtual bool Checked {
			get => isChecked;
			set {
				if (isChecked == value)
					return;
				isChecked = value;
				CheckedChange?.Invoke (this, new CheckedChangeEventArgs (value));
			}
		}

		public virtual void Toggle () => Checked = !Checked;

		public override bool PerformClick ()
		{
			Toggle ();
			base.PerformClick ();
			// Always reports the click as handled, whereas Android returns what the base
			// PerformClick returned.
			return true;
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs (bool isChecked) { IsChecked = isChecked; }
			public bool IsChecked { get; }
		}
	}

	public class Switch : CompoundButton
	{
		public Switch (Context context) : base (context) { }
		public Switch (Context context, IAttributeSet attrs) : base (context, attrs) { }
		protected Switch (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		public bool ShowText { get; set; }
		public int SwitchMinWidth { get; set; }
		/// <summary>
		/// Both resource setters have empty bodies here, while Android replaces the switch's thumb
		/// and track drawables.
		/// </summary>
		public void SetThumbResource (int resId) { }
		public void SetTrackResource (int resId) { }
	}

	public class CheckedTextView : TextView
	{
		public CheckedTextView (Context context) : base (context) { }
		public CheckedTextView (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public bool Checked { get; set; }
	}

	public enum ToastLength { Short = 0, Long = 1 }

	/// <summary>A short message: Show records its text in Host.Toasts.</summary>
	public class Toast : Java.Lang.Object
	{
		readonly string text;
		Toast (string text) { this.text = text; }

		public static Toast MakeText (Context context, string text, ToastLength duration) => new Toast (text);
		public static Toast MakeText (Context context, int resId, ToastLength duration) => new Toast (context.GetString (resId));
		public void Show () => Android.App.Host.Toasts.Add (text);
		/// <summary>
		/// Leaves Host.Toasts unchanged, while Android hides a toast that is showing.
		/// </summary>
		public void Cancel () { }
	}
}

namespace Android.Text
{
	[Flags]
	public enum InputTypes { Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4, NumberFlagDecimal = 8192, NumberFlagSigned = 4096, TextVariationPassword = 128 }

	/// <summary>The new text of a text-changed event: it reads as its characters, and ToString gives the text.</summary>
	public sealed class CharSequenceText : IEnumerable<char>
	{
		readonly string text;
		internal CharSequenceText (string text) { this.text = text; }
		public IEnumerator<char> GetEnumerator () => text.GetEnumerator ();
		IEnumerator IEnumerable.GetEnumerator () => text.GetEnumerator ();
		public override string ToString () => text;
	}

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs (string text, int start, int before, int after) { Text = new CharSequenceText (text); Start = start; BeforeCount = before; AfterCount = after; }
		public IEnumerable<char> Text { get; }
		public int Start { get; }
		public int BeforeCount { get; }
		public int AfterCount { get; }
	}

	public static class TextUtils
	{
		public enum TruncateAt { Start = 0, Middle = 1, End = 2, Marquee = 3 }
	}

	public class TextPaint : Android.Graphics.Paint
	{
		public TextPaint () { }
		public TextPaint (Android.Graphics.PaintFlags flags) : base (flags) { }
	}

	public class Layout : Java.Lang.Object
	{
		public enum Alignment { AlignNormal = 0, AlignOpposite = 1, AlignCenter = 2 }
	}

	/// <summary>Text broken into lines that fit a width, drawn with a paint.</summary>
	public class StaticLayout : Layout
	{
		readonly List<string> lines = new List<string> ();
		readonly TextPaint paint;
		readonly int width;
		readonly Alignment alignment;
		readonly float spacingMult, spacingAdd;

		public StaticLayout (string source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad)
		{
			this.paint = paint; this.width = width; alignment = align; spacingMult = spacingmult; spacingAdd = spacingadd;
			foreach (var paragraph in (source ?? "").Split ('\n')) {
				var rest = paragraph;
				do {
					int count = Math.Max (1, paint.BreakText (rest, true, width, null));
					if (count < rest.Length) {
						int space = rest.LastIndexOf (' ', count - 1, count);
						if (space > 0)
							count = space + 1;
					}
					count = Math.Min (count, rest.Length);
					lines.Add (rest.Substring (0, count).TrimEnd ());
					rest = rest.Substring (count);
				} while (rest.Length > 0);
			}
		}

		float LineHeight => paint.TextSize * 1.2f * spacingMult + spacingAdd;
		public int LineCount => lines.Count;
		public int Height => (int) Math.Ceiling (lines.Count * LineHeight);

		public void Draw (Android.Graphics.Canvas canvas)
		{
			float y = paint.TextSize;
			foreach (var line in lines) {
				float x = alignment == Alignment.AlignCenter ? (width - paint.MeasureText (line)) / 2 : alignment == Alignment.AlignOpposite ? width - paint.MeasureText (line) : 0;
				canvas.DrawText (line, x, y, paint);
				y += LineHeight;
			}
		}
	}
}

namespace Android.Text.Method
{
	public interface IMovementMethod { }
	public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod { }
}

namespace Android.Text.Format { static class NamespaceMarker { } }
namespace Android.Text.Style { static class NamespaceMarker { } }
