// Stand-in for the Android platform (platform resources, permissions, AndroidX helpers, Flexbox): not the real Android; see README.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android
{
	/// <summary>The platform's own resource ids (android.R), with Android's values.</summary>
	public sealed class Resource
	{
		public sealed class Id
		{
			public const int Content = 16908290;
			public const int Message = 16908299;
			public const int Text1 = 16908308;
			public const int Title = 16908310;
			public const int Button1 = 16908313;
			public const int Button2 = 16908314;
			public const int Button3 = 16908315;
		}

		public sealed class Layout
		{
			public const int SimpleListItem1 = 17367043;
			public const int SimpleSpinnerItem = 17367048;
			public const int SimpleSpinnerDropDownItem = 17367049;
		}

		public sealed class Style
		{
			public const int ThemeBlackNoTitleBar = 16973830;
			public const int ThemeHoloLightDialogNoActionBar = 16973937;
		}

		public sealed class Drawable
		{
			public const int DialogFrame = 17301506;
		}

		public sealed class Color
		{
			public const int Transparent = 17170445;
		}

		public sealed class Attribute
		{
			public const int StatePressed = 16842919;
		}
	}

	public sealed class Manifest
	{
		public sealed class Permission
		{
			public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
			public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
		}
	}
}

namespace Android.App
{
	public static class Permissions
	{
		/// <summary>Permissions the device has granted; the host grants storage by default.</summary>
		public static readonly HashSet<string> Granted = new HashSet<string> { Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage };
	}
}

namespace AndroidX.Core.Content
{
	public static class ContextCompat
	{
		public static Drawable GetDrawable (Context context, int id) => Drawable.FromResource (id);
		public static int GetColor (Context context, int id) => context.Resources.GetColor (id);
		public static Android.Content.Res.ColorStateList GetColorStateList (Context context, int id) => new Android.Content.Res.ColorStateList (Android.Content.Res.ResourceTable.ColorOrSelector (id));
		public static Permission CheckSelfPermission (Context context, string permission) => Permissions.Granted.Contains (permission) ? Permission.Granted : Permission.Denied;
	}
}

namespace AndroidX.Core.App
{
	public static class ActivityCompat
	{
		/// <summary>Answers on the UI queue with the device's grants, as the permission dialog would.</summary>
		public static void RequestPermissions (Activity activity, string[] permissions, int requestCode)
		{
			var results = Array.ConvertAll (permissions, p => Permissions.Granted.Contains (p) ? Permission.Granted : Permission.Denied);
			UiQueue.Post (() => activity.DeliverPermissionsResult (requestCode, permissions, results));
		}

		/// <summary>
		/// This always returns false, whereas Android returns true after the user has denied the
		/// permission without asking not to be asked again.
		/// </summary>
		public static bool ShouldShowRequestPermissionRationale (Activity activity, string permission) => false;
	}
}

namespace Com.Google.Android.Flexbox
{
	public static class FlexWrap { public const int Wrap = 1; }
	public static class FlexDirection { public const int Row = 0; }
	public static class JustifyContent { public const int Center = 2; public const int SpaceBetween = 3; public const int SpaceAround = 4; }
	public static class AlignItems { public const int Center = 2; }
	public static class AlignSelf { public const int Auto = -1; public const int Center = 2; }
	public static class AlignContent { public const int Center = 2; }

	/// <summary>Children in rows that wrap when FlexWrap is Wrap.</summary>
	public class FlexboxLayout : ViewGroup
	{
		public FlexboxLayout (Context context) : base (context) { }
		public FlexboxLayout (Context context, IAttributeSet attrs) : base (context, attrs) { }

		/// <summary>
		/// Only FlexWrap changes the layout. FlexDirection, JustifyContent, AlignItems,
		/// AlignContent and the child settings FlexGrow, AlignSelf and MaxWidth are stored but
		/// ignored, so children always run left to right in rows and sit at the top of each row.
		/// The Flexbox library honours all of them.
		/// </summary>
		public int FlexWrap { get; set; }
		public int FlexDirection { get; set; }
		public int JustifyContent { get; set; }
		public int AlignItems { get; set; }
		public int AlignContent { get; set; }

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams () => new LayoutParams (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
		public override ViewGroup.LayoutParams GenerateLayoutParams (IAttributeSet attrs) => new LayoutParams (Context, attrs);
		protected override bool CheckLayoutParams (ViewGroup.LayoutParams p) => p is LayoutParams;
		protected override ViewGroup.LayoutParams GenerateLayoutParams (ViewGroup.LayoutParams p) => new LayoutParams (p);

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			int limit = MeasureSpec.GetMode (widthMeasureSpec) == MeasureSpecMode.Unspecified ? int.MaxValue : MeasureSpec.GetSize (widthMeasureSpec) - PaddingLeft - PaddingRight;
			int x = 0, rowHeight = 0, height = 0, width = 0;
			foreach (var child in Children) {
				if (child.Visibility == ViewStates.Gone)
					continue;
				MeasureChildWithMargins (child, widthMeasureSpec, 0, heightMeasureSpec, 0);
				var m = child.LayoutParameters as MarginLayoutParams;
				int w = child.MeasuredWidth + (m?.LeftMargin + m?.RightMargin ?? 0), h = child.MeasuredHeight + (m?.TopMargin + m?.BottomMargin ?? 0);
				if (FlexWrap == Flexbox.FlexWrap.Wrap && x > 0 && x + w > limit) {
					height += rowHeight;
					x = rowHeight = 0;
				}
				x += w;
				width = Math.Max (width, x);
				rowHeight = Math.Max (rowHeight, h);
			}
			height += rowHeight;
			SetMeasuredDimension (ResolveSize (width + PaddingLeft + PaddingRight, widthMeasureSpec), ResolveSize (height + PaddingTop + PaddingBottom, heightMeasureSpec));
		}

		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
			int limit = r - l - PaddingRight;
			int x = PaddingLeft, y = PaddingTop, rowHeight = 0;
			foreach (var child in Children) {
				if (child.Visibility == ViewStates.Gone)
					continue;
				var m = child.LayoutParameters as MarginLayoutParams;
				int w = child.MeasuredWidth + (m?.LeftMargin + m?.RightMargin ?? 0), h = child.MeasuredHeight + (m?.TopMargin + m?.BottomMargin ?? 0);
				if (FlexWrap == Flexbox.FlexWrap.Wrap && x > PaddingLeft && x + w > limit) {
					y += rowHeight;
					x = PaddingLeft;
					rowHeight = 0;
				}
				int left = x + (m?.LeftMargin ?? 0), top = y + (m?.TopMargin ?? 0);
				child.Layout (left, top, left + child.MeasuredWidth, top + child.MeasuredHeight);
				x += w;
				rowHeight = Math.Max (rowHeight, h);
			}
		}

		public new class LayoutParams : ViewGroup.MarginLayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height) { }
			public LayoutParams (ViewGroup.LayoutParams source) : base (source) { }
			public LayoutParams (Context c, IAttributeSet attrs) : base (c, attrs) { }
			public float FlexGrow { get; set; }
			public int AlignSelf { get; set; } = Flexbox.AlignSelf.Auto;
			public int MaxWidth { get; set; } = int.MaxValue;
		}
	}
}

namespace Google.Android.Flexbox { static class NamespaceMarker { } }
namespace Android.Provider
{
	public static class Browser { }
}
namespace Android.Icu.Text
{
	public class Transliterator : Java.Lang.Object { }
}
namespace Android.Media { static class NamespaceMarker { } }
namespace Android.Opengl { static class NamespaceMarker { } }
namespace Android.Preferences { static class NamespaceMarker { } }
namespace Android.Renderscripts { static class NamespaceMarker { } }
namespace Android.Service.Wallpaper { static class NamespaceMarker { } }
namespace AndroidX.AppCompat.App
{
	public class AppCompatDialog : Android.App.Dialog
	{
		public AppCompatDialog (Context context) : base (context) { }
	}
}
namespace AndroidX.Core.Graphics { static class NamespaceMarker { } }
namespace AndroidX.Core.Graphics.Drawable { static class NamespaceMarker { } }
namespace AndroidX.Core.Text { static class NamespaceMarker { } }
namespace AndroidX.Core.Widget { static class NamespaceMarker { } }
