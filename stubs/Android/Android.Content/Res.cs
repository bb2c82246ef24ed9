// Stand-in for the Android platform (Android.Content.Res, Android.Content.PM): not the real Android; see README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;

namespace Android.Content.Res
{
	public enum Access { Unknown = 0, Random = 1, Streaming = 2, Buffer = 3 }

	/// <summary>Reads the app's Assets folder.</summary>
	public class AssetManager : Java.Lang.Object
	{
		internal static readonly AssetManager Instance = new AssetManager ();

		public Stream Open (string fileName) => File.OpenRead (Path.Combine (Host.AssetsFolder, fileName));
		/// <summary>
		/// accessMode is ignored and the asset is opened as a plain file stream; on Android it is
		/// only a hint for how the asset is read.
		/// </summary>
		public Stream Open (string fileName, Access accessMode) => Open (fileName);

		public string[] List (string path)
		{
			var dir = Path.Combine (Host.AssetsFolder, path);
			if (!Directory.Exists (dir))
				return new string[0];
			return Directory.GetFileSystemEntries (dir).Select (Path.GetFileName).OrderBy (n => n, StringComparer.Ordinal).ToArray ();
		}
	}

	public class Configuration : Java.Lang.Object
	{
		public Configuration () { }
		/// <summary>
		/// Copies nothing, unlike Android, where this constructor copies every field of other.
		/// </summary>
		public Configuration (Configuration other) { }
	}

	public class ColorStateList : Java.Lang.Object
	{
		public ColorStateList (int defaultColor) { DefaultColor = defaultColor; }
		public int DefaultColor { get; }
	}

	/// <summary>Attribute values of a styleable, read from the layout element's attributes.</summary>
	public class TypedArray : Java.Lang.Object
	{
		readonly string[] values;

		/// <summary>
		/// Only attributes written on the element in the app namespace are read; Android also fills
		/// values from the style and the theme.
		/// </summary>
		internal TypedArray (Util.IAttributeSet set, int[] attrs)
		{
			values = new string[attrs.Length];
			for (int i = 0; i < attrs.Length; i++) {
				var name = ResourceTable.NameOf ("Attribute", attrs[i]);
				if (name != null && set != null)
					values[i] = set.GetAttributeValue (Util.XmlAttributeSet.AppNamespace, name);
			}
		}

		public string GetString (int index) => values[index] != null && values[index].StartsWith ("@string/", StringComparison.Ordinal)
			? Resources.Instance.GetString (ResourceTable.Lookup ("String", values[index].Substring (8)))
			: values[index];
		public int GetInt (int index, int defValue) => int.TryParse (values[index], NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defValue;
		public int GetResourceId (int index, int defValue) => values[index] == null ? defValue : ResourceTable.FromReference (values[index], defValue);
		/// <summary>
		/// Does nothing, so the array stays usable; on Android it goes back to a shared pool and
		/// must not be used afterwards.
		/// </summary>
		public void Recycle () { }
	}

	/// <summary>The app's resources: values and layouts under the Resources folder, ids from the generated Resource class.</summary>
	public class Resources : Java.Lang.Object
	{
		internal static readonly Resources Instance = new Resources ();

		public Util.DisplayMetrics DisplayMetrics => new Util.DisplayMetrics ();
		/// <summary>
		/// A new empty Configuration on every read, unlike Android, which gives the resources'
		/// current configuration.
		/// </summary>
		public Configuration Configuration => new Configuration ();

		/// <summary>
		/// defPackage is ignored here; Android uses it to choose the package when name has no
		/// package prefix.
		/// </summary>
		public int GetIdentifier (string name, string defType, string defPackage)
		{
			if (name.StartsWith ("@", StringComparison.Ordinal))
				return ResourceTable.FromReference (name, 0);
			return ResourceTable.Lookup (ResourceTable.KindOf (defType), name);
		}

		public string GetString (int id)
		{
			var name = ResourceTable.NameOf ("String", id) ?? throw new NotFoundException ("String resource ID #0x" + id.ToString ("x"));
			return ResourceTable.Value ("string", name) ?? throw new NotFoundException ("String resource " + name);
		}

		/// <summary>A colour, or a drawable whose value is a colour (&lt;drawable name="…"&gt;#FF…&lt;/drawable&gt;), as Android resolves both.</summary>
		public int GetColor (int id)
		{
			var name = ResourceTable.NameOf ("Color", id);
			if (name != null)
				return ResourceTable.ParseColor (ResourceTable.ColorValue (name));
			var drawable = ResourceTable.NameOf ("Drawable", id);
			var value = drawable == null ? null : ResourceTable.Value ("drawable", drawable);
			return value != null ? ResourceTable.ParseColor (value) : throw new NotFoundException ("Color resource ID #0x" + id.ToString ("x"));
		}

		public float GetDimension (int id)
		{
			var name = ResourceTable.NameOf ("Dimension", id) ?? throw new NotFoundException ("Dimension resource ID #0x" + id.ToString ("x"));
			return ResourceTable.ParseDimension (ResourceTable.Value ("dimen", name));
		}

		public int GetDimensionPixelSize (int id)
		{
			float px = GetDimension (id);
			int size = (int) (px + 0.5f);
			return size != 0 || px == 0 ? size : (px > 0 ? 1 : -1);
		}

		public class NotFoundException : Exception
		{
			public NotFoundException (string message) : base (message) { }
		}
	}

	/// <summary>Maps names and ids through the app's generated Resource class (found by reflection) and reads values/*.xml.</summary>
	static class ResourceTable
	{
		static Type resourceClass;
		static Dictionary<string, string> values;

		internal static Type ResourceClass {
			get {
				if (resourceClass == null)
					resourceClass = Host.FindAppType ("ProjectViewer_android.Resource", false);
				return resourceClass;
			}
		}

		static Type Kind (string kind, bool platform) => (platform ? typeof (Android.Resource) : ResourceClass)?.GetNestedType (kind);

		internal static string KindOf (string type)
		{
			switch (type) {
			case "dimen": return "Dimension";
			case "attr": return "Attribute";
			case "anim": return "Animation";
			}
			return type.Length == 0 ? type : char.ToUpperInvariant (type[0]) + type.Substring (1);
		}

		internal static int Lookup (string kind, string name, bool platform = false)
		{
			var field = Kind (kind, platform)?.GetField (name, BindingFlags.Public | BindingFlags.Static);
			if (field == null)
				field = Kind (kind, platform)?.GetFields (BindingFlags.Public | BindingFlags.Static).FirstOrDefault (f => string.Equals (f.Name, name, StringComparison.OrdinalIgnoreCase));
			return field != null && field.FieldType == typeof (int) ? (int) field.GetValue (null) : 0;
		}

		internal static string NameOf (string kind, int id, bool platform = false)
		{
			var type = Kind (kind, platform);
			if (type == null)
				return null;
			foreach (var field in type.GetFields (BindingFlags.Public | BindingFlags.Static))
				if (field.FieldType == typeof (int) && (int) field.GetValue (null) == id)
					return field.Name;
			return null;
		}

		/// <summary>"@+id/x", "@id/x", "@drawable/x", "@android:id/x" → id.</summary>
		internal static int FromReference (string reference, int defValue)
		{
			var text = reference.TrimStart ('@', '+');
			bool platform = text.StartsWith ("android:", StringComparison.Ordinal);
			if (platform)
				text = text.Substring (8);
			int slash = text.IndexOf ('/');
			if (slash < 0)
				return defValue;
			int id = Lookup (KindOf (text.Substring (0, slash)), text.Substring (slash + 1), platform);
			return id == 0 ? defValue : id;
		}

		/// <summary>The value of a &lt;string&gt;, &lt;color&gt;, &lt;dimen&gt; ... in Resources/values/ (references to other values are followed).</summary>
		internal static string Value (string tag, string name)
		{
			if (values == null) {
				var all = new Dictionary<string, string> ();
				var dir = Path.Combine (Host.ResourcesFolder, "values");
				if (Directory.Exists (dir))
					foreach (var file in Directory.GetFiles (dir, "*.xml"))
						foreach (var e in XDocument.Load (file).Root.Elements ())
							all[e.Name.LocalName + "/" + (string) e.Attribute ("name")] = e.Value;
				values = all;
			}
			if (!values.TryGetValue (tag + "/" + name, out var value))
				values.TryGetValue (tag + "/" + name.ToLowerInvariant (), out value);
			int slash = value?.IndexOf ('/') ?? -1;
			if (slash > 1 && value[0] == '@')
				return Value (value.Substring (1, slash - 1), value.Substring (slash + 1));
			return value;
		}

		/// <summary>A colour value, or the default (last state-less) item of a colour selector in Resources/color/.</summary>
		internal static string ColorValue (string name)
		{
			var value = Value ("color", name);
			if (value != null)
				return value;
			var file = Path.Combine (Host.ResourcesFolder, "color", name.ToLowerInvariant () + ".xml");
			if (!File.Exists (file))
				throw new Resources.NotFoundException ("Color resource " + name);
			XNamespace android = Util.XmlAttributeSet.AndroidNamespace;
			var item = XDocument.Load (file).Root.Elements ("item").LastOrDefault ();
			var color = (string) item?.Attribute (android + "color");
			return color != null && color.StartsWith ("@color/", StringComparison.Ordinal) ? ColorValue (color.Substring (7)) : color;
		}

		/// <summary>A colour or colour-selector resource's default colour; a drawable selector's default is 0 (no colour).</summary>
		internal static int ColorOrSelector (int id)
		{
			var name = NameOf ("Color", id);
			return name != null ? ParseColor (ColorValue (name)) : NameOf ("Drawable", id) != null ? 0 : throw new Resources.NotFoundException ("Color resource ID #0x" + id.ToString ("x"));
		}

		internal static int ParseColor (string text) => Graphics.Color.ParseColor (text.Trim ()).ToArgb ();

		/// <summary>"12dp", "14sp", "3px", "2in" ... in pixels for the host's density.</summary>
		internal static float ParseDimension (string text)
		{
			if (text == null)
				throw new Resources.NotFoundException ("Dimension resource");
			text = text.Trim ();
			int i = text.Length;
			while (i > 0 && char.IsLetter (text[i - 1]))
				i--;
			float number = float.Parse (text.Substring (0, i), CultureInfo.InvariantCulture);
			switch (text.Substring (i)) {
			// sp is scaled by Density alone, like dp; Android multiplies sp by scaledDensity,
			// which also carries the user's font size setting.
			case "dp": case "dip": case "sp": return number * Host.Density;
			case "pt": return number * Host.Density * 160f / 72f;
			case "in": return number * Host.Density * 160f;
			case "mm": return number * Host.Density * 160f / 25.4f;
			}
			return number;
		}
	}
}

namespace Android.Content.PM
{
	public enum Permission { Denied = -1, Granted = 0 }
	public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
	[Flags]
	public enum PackageInfoFlags { MatchAll = 131072 }

	public class PackageInfo : Java.Lang.Object
	{
		public string VersionName { get; internal set; }
		public string PackageName { get; internal set; }
		/// <summary>When the app was installed on this device (ms since 1970); kept in the data folder from the first time it is asked.</summary>
		public long FirstInstallTime { get; internal set; }
	}

	/// <summary>
	/// No members here; Android's ApplicationInfo and ActivityInfo carry the app's and the
	/// activity's manifest data.
	/// </summary>
	public class ApplicationInfo : Java.Lang.Object { }

	public class ActivityInfo : Java.Lang.Object { }

	public class PackageManager : Java.Lang.Object
	{
		/// <summary>Only this app is installed; its version is the app assembly's version.</summary>
		public PackageInfo GetPackageInfo (string packageName, PackageInfoFlags flags)
		{
			if (packageName != Host.PackageName)
				throw new NameNotFoundException (packageName);
			var version = Host.AppAssembly?.GetName ().Version ?? new Version (1, 0, 0);
			return new PackageInfo { PackageName = packageName, VersionName = version.ToString (3), FirstInstallTime = InstallTime () };
		}

		static long InstallTime ()
		{
			var file = System.IO.Path.Combine (Host.DataDirectory, "install_time");
			if (File.Exists (file) && long.TryParse (File.ReadAllText (file), out var time))
				return time;
			time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ();
			Directory.CreateDirectory (Host.DataDirectory);
			File.WriteAllText (file, time.ToString (CultureInfo.InvariantCulture));
			return time;
		}

		public class NameNotFoundException : Exception
		{
			public NameNotFoundException (string message) : base (message) { }
		}
	}
}
