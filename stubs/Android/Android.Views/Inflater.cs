// Stand-in for the Android platform (LayoutInflater, IAttributeSet, DisplayMetrics): not the real Android; see README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Util;

namespace Android.Util
{
	public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

	public interface IAttributeSet
	{
		int AttributeCount { get; }
		string GetAttributeName (int index);
		string GetAttributeValue (int index);
		string GetAttributeValue (string namespaceURI, string name);
	}

	/// <summary>The attributes of one layout XML element.</summary>
	public sealed class XmlAttributeSet : IAttributeSet
	{
		public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";
		public const string AppNamespace = "http://schemas.android.com/apk/res-auto";
		readonly List<XAttribute> attributes;

		public XmlAttributeSet (XElement element)
		{
			attributes = element.Attributes ().Where (a => !a.IsNamespaceDeclaration).ToList ();
		}

		public int AttributeCount => attributes.Count;
		public string GetAttributeName (int index) => attributes[index].Name.LocalName;
		public string GetAttributeValue (int index) => attributes[index].Value;

		public string GetAttributeValue (string namespaceURI, string name)
		{
			foreach (var a in attributes)
				if (a.Name.LocalName == name && (namespaceURI == null || a.Name.NamespaceName == namespaceURI || (namespaceURI == AppNamespace && a.Name.NamespaceName.StartsWith ("http://schemas.android.com/apk/res/", StringComparison.Ordinal) && a.Name.NamespaceName != AndroidNamespace)))
					return a.Value;
			return null;
		}

		internal string Android (string name) => GetAttributeValue (AndroidNamespace, name);

		/// <summary>A size attribute in pixels: match_parent, wrap_content, 12dp, 3px ...</summary>
		internal int? Size (string name)
		{
			var value = Android (name);
			switch (value) {
			case null: return null;
			case "match_parent": case "fill_parent": return Views.ViewGroup.LayoutParams.MatchParent;
			case "wrap_content": return Views.ViewGroup.LayoutParams.WrapContent;
			}
			// The cast drops the fraction, so 1.5 pixels becomes 1; Android rounds layout sizes to
			// the nearest pixel instead, so it would give 2.
			return (int) Dimension (value);
		}

		internal static float Dimension (string value) => value.StartsWith ("@dimen/", StringComparison.Ordinal)
			? Content.Res.Resources.Instance.GetDimension (Content.Res.ResourceTable.Lookup ("Dimension", value.Substring (7)))
			: Content.Res.ResourceTable.ParseDimension (value);

		/// <summary>A text attribute: a literal or an @string/ reference.</summary>
		internal string Text (string name)
		{
			var value = Android (name);
			if (value != null && value.StartsWith ("@string/", StringComparison.Ordinal))
				return Content.Res.Resources.Instance.GetString (Content.Res.ResourceTable.Lookup ("String", value.Substring (8)));
			return value;
		}
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		public int WidthPixels => Android.App.Host.ScreenWidth;
		public int HeightPixels => Android.App.Host.ScreenHeight;
		public float Density => Android.App.Host.Density;
		public Android.Util.DisplayMetricsDensity DensityDpi => (DisplayMetricsDensity) (int) (Android.App.Host.Density * 160);
		/// <summary>
		/// Xdpi and Ydpi are derived from the density here, so a density of 2 gives 320. Android
		/// reports the screen's measured dots per inch instead.
		/// </summary>
		public float Xdpi => Android.App.Host.Density * 160;
		public float Ydpi => Android.App.Host.Density * 160;
	}

	public enum DisplayMetricsDensity { Low = 120, Medium = 160, High = 240, Xhigh = 320, Xxhigh = 480 }

	public static class TypedValue
	{
		public static float ApplyDimension (ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			switch (unit) {
			// Sp is scaled by Density alone here. Android scales sp by scaledDensity, which also
			// carries the user's font size setting.
			case ComplexUnitType.Dip: case ComplexUnitType.Sp: return value * metrics.Density;
			case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
			case ComplexUnitType.In: return value * metrics.Xdpi;
			case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
			}
			return value;
		}
	}

}

namespace Android.Views
{
	/// <summary>Builds view trees from the app's layout XML files (Resources/layout/&lt;name&gt;.xml).</summary>
	public class LayoutInflater : Java.Lang.Object
	{
		static readonly string[] widgetNamespaces = { "Android.Widget.", "Android.Views.", "Android.Webkit." };
		readonly Context context;

		LayoutInflater (Context context) { this.context = context; }

		public static LayoutInflater From (Context context) => new LayoutInflater (context);
		public Context Context => context;

		public View Inflate (int resource, ViewGroup root) => Inflate (resource, root, root != null);

		public View Inflate (int resource, ViewGroup root, bool attachToRoot)
		{
			if (Content.Res.ResourceTable.NameOf ("Layout", resource) == null && Content.Res.ResourceTable.NameOf ("Layout", resource, true) != null)
				return PlatformLayout (resource, root, attachToRoot);
			var element = LoadLayout (resource);
			if (element.Name.LocalName == "merge") {
				// A misused merge throws InvalidOperationException in this stub, where Android
				// throws InflateException.
				if (root == null || !attachToRoot)
					throw new InvalidOperationException ("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
				InflateChildren (element, root);
				return root;
			}
			var view = CreateView (element);
			var attrs = new XmlAttributeSet (element);
			if (root != null)
				view.LayoutParameters = root.GenerateLayoutParams (attrs);
			if (view is ViewGroup group)
				InflateChildren (element, group);
			if (root != null && attachToRoot) {
				root.AddView (view, view.LayoutParameters);
				return root;
			}
			return view;
		}

		/// <summary>The platform's one-line item layouts: a text view with the id android:id/text1.</summary>
		View PlatformLayout (int resource, ViewGroup root, bool attachToRoot)
		{
			Android.Widget.TextView view = resource == Android.Resource.Layout.SimpleSpinnerDropDownItem ? new Android.Widget.CheckedTextView (context) : new Android.Widget.TextView (context);
			view.Id = Android.Resource.Id.Text1;
			view.SetPadding (8, 8, 8, 8);
			if (root == null)
				return view;
			view.LayoutParameters = new ViewGroup.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			if (!attachToRoot)
				return view;
			root.AddView (view);
			return root;
		}

		/// <summary>The layout file that the resource id names through the app's Resource.Layout class.</summary>
		static XElement LoadLayout (int resource)
		{
			var name = Content.Res.ResourceTable.NameOf ("Layout", resource)
				?? throw new Content.Res.Resources.NotFoundException ("Layout resource ID #0x" + resource.ToString ("x"));
			// Layouts are read as plain XML files from the host's resources folder, not from
			// compiled binary resources as on Android.
			var path = Path.Combine (Android.App.Host.ResourcesFolder, "layout", name.ToLowerInvariant () + ".xml");
			if (!File.Exists (path))
				throw new Content.Res.Resources.NotFoundException ("Layout file " + path);
			return XDocument.Load (path).Root;
		}

		void InflateChildren (XElement parentElement, ViewGroup parent)
		{
			foreach (var element in parentElement.Elements ()) {
				switch (element.Name.LocalName) {
				// requestFocus and tag elements are skipped here. Android gives the parent the
				// focus, or sets a keyed tag on the parent.
				case "requestFocus": case "tag":
					continue;
				case "include":
					var layout = (string) element.Attribute ("layout");
					var included = Inflate (Content.Res.ResourceTable.FromReference (layout, 0), parent, false);
					var attrs = new XmlAttributeSet (element);
					var id = attrs.Android ("id");
					if (id != null)
						included.Id = Content.Res.ResourceTable.FromReference (id, included.Id);
					if (attrs.Android ("layout_width") != null)
						included.LayoutParameters = parent.GenerateLayoutParams (attrs);
					parent.AddView (included, included.LayoutParameters);
					continue;
				}
				var view = CreateView (element);
				var lp = parent.GenerateLayoutParams (new XmlAttributeSet (element));
				if (view is ViewGroup group)
					InflateChildren (element, group);
				parent.AddView (view, lp);
			}
		}

		/// <summary>Android widget names map to the stand-in classes; other names are the app's own view classes.</summary>
		View CreateView (XElement element)
		{
			var name = element.Name.LocalName;
			if (name == "view")
				name = (string) element.Attribute ("class");
			Type type = null;
			if (name.IndexOf ('.') < 0) {
				foreach (var ns in widgetNamespaces)
					if ((type = typeof (View).Assembly.GetType (ns + name)) != null)
						break;
			} else {
				type = Android.App.Host.FindAppType (name, true) ?? typeof (View).Assembly.GetType (name, false, true);
			}
			if (type == null || !typeof (View).IsAssignableFrom (type))
				throw new InflateException ("Binary XML file: Error inflating class " + name);
			var ctor = type.GetConstructor (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof (Context), typeof (IAttributeSet) }, null)
				?? throw new InflateException ("Binary XML file: Error inflating class " + name + ": no (Context, IAttributeSet) constructor");
			try {
				return (View) ctor.Invoke (new object[] { context, new XmlAttributeSet (element) });
			} catch (TargetInvocationException e) {
				throw new InflateException ("Binary XML file: Error inflating class " + name, e.InnerException);
			}
		}
	}

	public class InflateException : Exception
	{
		public InflateException (string message) : base (message) { }
		public InflateException (string message, Exception inner) : base (message, inner) { }
	}

}
