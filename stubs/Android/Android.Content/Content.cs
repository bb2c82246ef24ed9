// Stand-in for the Android platform (Android.Content, Android.Net, Android.Database): not the real Android; see README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Android.App;
using Android.Content.Res;

namespace Android.Content
{
	public enum FileCreationMode { Private = 0, WorldReadable = 1, WorldWriteable = 2, Append = 32768 }

	[Flags]
	public enum ActivityFlags { GrantReadUriPermission = 1, GrantWriteUriPermission = 2, GrantPersistableUriPermission = 64, NewTask = 268435456, ClearTop = 67108864 }

	public class Context : Java.Lang.Object
	{
		public const string InputMethodService = "input_method";
		public const string ClipboardService = "clipboard";
		public const string LayoutInflaterService = "layout_inflater";
		public const string PrintService = "print";

		static readonly ClipboardManager clipboard = new ClipboardManager ();

		public virtual Resources Resources => Resources.Instance;
		public virtual AssetManager Assets => AssetManager.Instance;
		public virtual string PackageName => Host.PackageName;
		public virtual ContentResolver ContentResolver { get; } = new ContentResolver ();
		public virtual PM.PackageManager PackageManager { get; } = new PM.PackageManager ();

		public virtual Java.Lang.Object GetSystemService (string name)
		{
			switch (name) {
			case InputMethodService: return new Views.InputMethods.InputMethodManager ();
			case ClipboardService: return clipboard;
			case LayoutInflaterService: return Views.LayoutInflater.From (this);
			case PrintService: return new Print.PrintManager ();
			}
			return null;
		}

		public virtual void StartActivity (Intent intent) => Activity.Post (intent);

		public string GetString (int resId) => Resources.GetString (resId);
		public int GetColor (int resId) => Resources.GetColor (resId);

		/// <summary>
		/// The mode is ignored and each name gives one shared instance. Android, from API 24,
		/// throws SecurityException for WorldReadable and WorldWriteable.
		/// </summary>
		public ISharedPreferences GetSharedPreferences (string name, FileCreationMode mode) => SharedPreferences.Get (name);

		public TypedArray ObtainStyledAttributes (Util.IAttributeSet set, int[] attrs) => new TypedArray (set, attrs);
		/// <summary>
		/// defStyleAttr and defStyleRes are ignored, so no default style fills attributes the set
		/// lacks, as it would on Android.
		/// </summary>
		public TypedArray ObtainStyledAttributes (Util.IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray (set, attrs);

		/// <summary>
		/// Does nothing here. Android records the grant for the other package.
		/// </summary>
		public void GrantUriPermission (string toPackage, Net.Uri uri, ActivityFlags modeFlags) { }
	}

	public class ActivityNotFoundException : Exception
	{
		public ActivityNotFoundException (string message) : base (message) { }
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string CategoryOpenable = "android.intent.category.OPENABLE";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraStream = "android.intent.extra.STREAM";

		readonly Dictionary<string, object> extras = new Dictionary<string, object> ();
		readonly List<string> categories = new List<string> ();

		public Intent () { }
		public Intent (string action) { Action = action; }
		public Intent (string action, Net.Uri uri) { Action = action; Data = uri; }
		public Intent (Context packageContext, Type type) { Component = type; }

		public string Action { get; set; }
		public Net.Uri Data { get; set; }
		public string DataString => Data?.ToString ();
		public string Type { get; private set; }
		public ActivityFlags Flags { get; set; }
		/// <summary>The activity class the intent names, if any.</summary>
		public Type Component { get; set; }

		public Intent AddFlags (ActivityFlags flags) { Flags |= flags; return this; }
		public Intent AddCategory (string category) { categories.Add (category); return this; }
		public Intent SetType (string type) { Type = type; return this; }
		public Intent SetData (Net.Uri data) { Data = data; return this; }
		public Intent PutExtra (string name, Android.OS.Bundle value) { extras[name] = value; return this; }
		public Intent PutExtra (string name, string value) { extras[name] = value; return this; }
		public Intent PutExtra (string name, Java.Lang.Object value) { extras[name] = value; return this; }
		public Android.OS.Bundle GetBundleExtra (string name) => extras.TryGetValue (name, out var v) ? v as Android.OS.Bundle : null;
		public string GetStringExtra (string name) => extras.TryGetValue (name, out var v) ? v as string : null;
		public Java.Lang.Object GetParcelableExtra (string name) => extras.TryGetValue (name, out var v) ? v as Java.Lang.Object : null;

		public static Intent CreateChooser (Intent target, string title)
		{
			var chooser = new Intent (ActionChooser);
			chooser.extras[ExtraIntent] = target;
			chooser.extras["android.intent.extra.TITLE"] = title;
			return chooser;
		}

		/// <summary>The intent a chooser wraps, or this one.</summary>
		public Intent Target => extras.TryGetValue (ExtraIntent, out var v) ? (Intent) v : this;
	}

	public interface IDialogInterface
	{
		void Dismiss ();
		void Cancel ();
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs (int which) { Which = which; }
		public int Which { get; }
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutString (string key, string value);
		ISharedPreferencesEditor PutBoolean (string key, bool value);
		ISharedPreferencesEditor PutLong (string key, long value);
		ISharedPreferencesEditor Remove (string key);
		bool Commit ();
		void Apply ();
	}

	public interface ISharedPreferences
	{
		ISharedPreferencesEditor Edit ();
		string GetString (string key, string defValue);
		bool GetBoolean (string key, bool defValue);
		long GetLong (string key, long defValue);
		bool Contains (string key);
		IDictionary<string, object> All { get; }
	}

	/// <summary>Preferences kept in shared_prefs/&lt;name&gt;.xml under the app's data folder, as Android keeps them.</summary>
	sealed class SharedPreferences : ISharedPreferences
	{
		static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences> ();
		readonly string path;
		readonly Dictionary<string, object> values = new Dictionary<string, object> ();

		SharedPreferences (string path)
		{
			this.path = path;
			if (!File.Exists (path))
				return;
			foreach (var e in XDocument.Load (path).Root.Elements ()) {
				var key = (string) e.Attribute ("name");
				// Only boolean and long entries are typed. Other entries of Android's format, such
				// as int or float ones that hold their value in an attribute, are read as their
				// element text, which is an empty string.
				if (e.Name == "boolean")
					values[key] = (string) e.Attribute ("value") == "true";
				else if (e.Name == "long")
					values[key] = (long) e.Attribute ("value");
				else
					values[key] = e.Value;
			}
		}

		internal static SharedPreferences Get (string name)
		{
			var path = Path.Combine (Host.DataDirectory, "shared_prefs", name + ".xml");
			lock (open) {
				if (!open.TryGetValue (path, out var prefs))
					open[path] = prefs = new SharedPreferences (path);
				return prefs;
			}
		}

		public ISharedPreferencesEditor Edit () => new Editor (this);
		public string GetString (string key, string defValue) => values.TryGetValue (key, out var v) && v is string s ? s : defValue;
		public bool GetBoolean (string key, bool defValue) => values.TryGetValue (key, out var v) && v is bool b ? b : defValue;
		public long GetLong (string key, long defValue) => values.TryGetValue (key, out var v) && v is long l ? l : defValue;
		public bool Contains (string key) => values.ContainsKey (key);
		public IDictionary<string, object> All => new Dictionary<string, object> (values);

		void Save ()
		{
			var root = new XElement ("map");
			foreach (var pair in values) {
				if (pair.Value is bool b)
					root.Add (new XElement ("boolean", new XAttribute ("name", pair.Key), new XAttribute ("value", b ? "true" : "false")));
				else if (pair.Value is long l)
					root.Add (new XElement ("long", new XAttribute ("name", pair.Key), new XAttribute ("value", l)));
				else
					root.Add (new XElement ("string", new XAttribute ("name", pair.Key), pair.Value));
			}
			Directory.CreateDirectory (Path.GetDirectoryName (path));
			new XDocument (root).Save (path);
		}

		sealed class Editor : ISharedPreferencesEditor
		{
			readonly SharedPreferences prefs;
			readonly Dictionary<string, object> changes = new Dictionary<string, object> ();
			readonly HashSet<string> removed = new HashSet<string> ();

			public Editor (SharedPreferences prefs) { this.prefs = prefs; }
			public ISharedPreferencesEditor PutString (string key, string value) { changes[key] = value; return this; }
			public ISharedPreferencesEditor PutBoolean (string key, bool value) { changes[key] = value; return this; }
			public ISharedPreferencesEditor PutLong (string key, long value) { changes[key] = value; return this; }
			public ISharedPreferencesEditor Remove (string key) { removed.Add (key); return this; }

			public bool Commit ()
			{
				// Removals are applied before puts, so Remove(key) after a Put of the same key
				// keeps the put value. Android lets the later call win.
				foreach (var key in removed)
					prefs.values.Remove (key);
				foreach (var pair in changes) {
					if (pair.Value == null)
						prefs.values.Remove (pair.Key);
					else
						prefs.values[pair.Key] = pair.Value;
				}
				prefs.Save ();
				return true;
			}

			/// <summary>
			/// Writes the file at once, as Commit does. Android's Apply changes memory at once and
			/// writes the file in the background.
			/// </summary>
			public void Apply () => Commit ();
		}
	}

	public class ClipData : Java.Lang.Object
	{
		readonly List<Item> items = new List<Item> ();

		public ClipData (ClipData other) { items.AddRange (other.items); }
		ClipData () { }

		public static ClipData NewPlainText (string label, string text)
		{
			var clip = new ClipData ();
			clip.items.Add (new Item (text));
			return clip;
		}

		public int ItemCount => items.Count;
		public void AddItem (Item item) => items.Add (item);
		public Item GetItemAt (int index) => items[index];

		public class Item : Java.Lang.Object
		{
			public Item (string text) { Text = text; }
			public Item (string text, string htmlText) { Text = text; HtmlText = htmlText; }
			public string Text { get; }
			public string HtmlText { get; }
		}
	}

	public class ClipboardManager : Java.Lang.Object
	{
		public ClipData PrimaryClip { get; set; }
		public bool HasPrimaryClip => PrimaryClip != null;
	}

	/// <summary>Opens content and file URIs as files on this machine.</summary>
	public class ContentResolver : Java.Lang.Object
	{
		/// <summary>
		/// No content provider is consulted: the URI's path is opened as a local file.
		/// </summary>
		public Stream OpenInputStream (Net.Uri uri) => File.OpenRead (uri.Path);
		public Stream OpenOutputStream (Net.Uri uri) => File.Create (uri.Path);
		public void TakePersistableUriPermission (Net.Uri uri, ActivityFlags modeFlags) { }

		/// <summary>
		/// Projection, selection and sort order are ignored. The cursor always describes the file
		/// at the URI's path.
		/// </summary>
		public Database.ICursor Query (Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
			=> new Database.FileCursor (uri.Path);
	}
}

namespace Android.Database
{
	public interface ICursor : IDisposable
	{
		bool MoveToFirst ();
		int GetColumnIndex (string columnName);
		string GetString (int columnIndex);
		void Close ();
	}

	/// <summary>A one-row cursor with a file's display name and size.</summary>
	sealed class FileCursor : ICursor
	{
		static readonly string[] columns = { "_display_name", "_size" };
		readonly string path;
		public FileCursor (string path) { this.path = path; }
		public bool MoveToFirst () => File.Exists (path);
		public int GetColumnIndex (string columnName) => Array.IndexOf (columns, columnName);
		public string GetString (int columnIndex) => columnIndex == 0 ? Path.GetFileName (path) : columnIndex == 1 ? new FileInfo (path).Length.ToString () : null;
		public void Close () { }
		public void Dispose () { }
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string text;
		readonly System.Uri parsed;

		Uri (string text)
		{
			this.text = text;
			System.Uri.TryCreate (text, UriKind.Absolute, out parsed);
		}

		public static Uri Parse (string uriString) => new Uri (uriString);
		public static Uri FromFile (Java.IO.File file) => new Uri (new System.Uri (file.AbsolutePath).AbsoluteUri);

		public string Scheme => parsed?.Scheme;
		public string Path => parsed == null ? text : parsed.IsFile ? parsed.LocalPath : System.Uri.UnescapeDataString (parsed.AbsolutePath);
		public string LastPathSegment => System.IO.Path.GetFileName (Path);

		public string GetQueryParameter (string key)
		{
			if (parsed == null || parsed.Query.Length < 2)
				return null;
			foreach (var part in parsed.Query.Substring (1).Split ('&')) {
				int eq = part.IndexOf ('=');
				var name = System.Uri.UnescapeDataString (eq < 0 ? part : part.Substring (0, eq));
				if (name == key)
					return eq < 0 ? "" : System.Uri.UnescapeDataString (part.Substring (eq + 1).Replace ('+', ' '));
			}
			return null;
		}

		public override string ToString () => text;
		public override bool Equals (object obj) => obj is Uri u && u.text == text;
		public override int GetHashCode () => text.GetHashCode ();
	}
}
