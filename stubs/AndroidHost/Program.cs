// Stand-in for the Android device: starts the app's launcher activity on the Android stand-in and turns input lines into touches; it does the host's part and nothing more.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Bitmap = Android.Graphics.Bitmap;
using Canvas = Android.Graphics.Canvas;
using Rect = Android.Graphics.Rect;
using Android.Views;
using Android.Widget;

namespace AndroidHost
{
	/// <summary>An input line that names nothing on the screen.</summary>
	sealed class InputError : Exception
	{
		public InputError (string message) : base (message) { }
	}

	static class Program
	{
		static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
		static readonly Dictionary<string, int> idsByName = new Dictionary<string, int> (StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<int, string> namesById = new Dictionary<int, string> ();
		static int toastsShown;
		static string startFolder;

		static int Main (string[] args)
		{
			bool phone = args.Contains ("--phone");
			int scriptAt = Array.IndexOf (args, "--script");
			TextReader input = scriptAt >= 0 && scriptAt + 1 < args.Length ? new StreamReader (args[scriptAt + 1]) : Console.In;
			bool echo = input != Console.In;
			// file names the user types are read from where the device was started; the app keeps the files it
			// names without a folder (Settings.ini, its crash copy) in its own data folder, as on Android
			startFolder = Directory.GetCurrentDirectory ();
			Directory.CreateDirectory (Host.DataDirectory);
			Directory.SetCurrentDirectory (Host.DataDirectory);

			// a tablet in landscape (800 dp high), or a phone in portrait (360 dp wide)
			Host.ScreenWidth = phone ? 1080 : 1920;
			Host.ScreenHeight = phone ? 1920 : 1200;
			Host.Density = phone ? 3f : 1.5f;

			var launcher = FindLauncher (Path.Combine (Host.ContentRoot, "AndroidManifest.xml"));
			Host.AppAssembly = launcher.Assembly;
			ReadIds (launcher.Assembly.GetType (launcher.Namespace.Split ('.')[0] + ".Resource+Id"));
			ReadIds (typeof (Android.Resource.Id));

			Run (() => Host.Launch (launcher));
			Console.WriteLine ("started " + launcher.FullName + "; showing " + Host.CurrentActivity?.GetType ().Name);

			string line;
			while ((line = input.ReadLine ()) != null) {
				line = line.Trim ();
				if (line.Length == 0 || line.StartsWith ("#", StringComparison.Ordinal))
					continue;
				if (echo)
					Console.WriteLine ("> " + line);
				if (line == "quit")
					break;
				Run (() => Command (line));
				if (Host.Activities.Count == 0) {
					Console.WriteLine ("the app has finished");
					break;
				}
			}
			return 0;
		}

		/// <summary>The activity whose intent filter has the MAIN action and the LAUNCHER category.</summary>
		static Type FindLauncher (string manifestPath)
		{
			var manifest = XDocument.Load (manifestPath).Root;
			string package = (string) manifest.Attribute ("package");
			foreach (var activity in manifest.Descendants ("activity")) {
				bool launcher = activity.Elements ("intent-filter").Any (f =>
					f.Elements ("action").Any (a => (string) a.Attribute (AndroidNs + "name") == "android.intent.action.MAIN") &&
					f.Elements ("category").Any (c => (string) c.Attribute (AndroidNs + "name") == "android.intent.category.LAUNCHER"));
				if (launcher) {
					string name = (string) activity.Attribute (AndroidNs + "name");
					return Type.GetType (name + ", " + package, true);
				}
			}
			throw new InvalidOperationException ("no launcher activity in " + manifestPath);
		}

		static void ReadIds (Type ids)
		{
			if (ids == null)
				return;
			foreach (var field in ids.GetFields (BindingFlags.Public | BindingFlags.Static).Where (f => f.FieldType == typeof (int))) {
				int id = (int) field.GetValue (null);
				idsByName[field.Name] = id;
				if (!namesById.ContainsKey (id))
					namesById[id] = field.Name;
			}
		}

		/// <summary>Does one input, then runs the UI queue until idle; a crash goes to the app's handler as on Android
		/// (the UI queue hands its own crashes to it).</summary>
		static void Run (Action action)
		{
			try {
				action ();
			} catch (InputError e) {
				Console.WriteLine (e.Message);
			} catch (Exception e) {
				if (!Android.Runtime.AndroidEnvironment.RaiseThrowable (e))
					Console.WriteLine ("unhandled exception: " + e);
			}
			for (int tries = 0; tries < 10; tries++) {
				try {
					Idle ();
					return;
				} catch (Exception e) {
					Console.WriteLine ("unhandled exception: " + e);
				}
			}
		}

		/// <summary>Runs the UI queue until it is idle: nothing ran on it, and no worker of the thread pool was busy
		/// (the app loads files on workers that post back), for a while; a delayed post that falls due meanwhile runs.</summary>
		static void Idle ()
		{
			var end = DateTime.UtcNow.AddSeconds (15);
			var quietSince = DateTime.UtcNow;
			while (DateTime.UtcNow - quietSince < TimeSpan.FromMilliseconds (300) && DateTime.UtcNow < end) {
				ThreadPool.GetMaxThreads (out int maxWorkers, out _);
				ThreadPool.GetAvailableThreads (out int freeWorkers, out _);
				bool ran = UiQueue.RunPending () > 0;
				if (ran || maxWorkers > freeWorkers || ThreadPool.PendingWorkItemCount > 0)
					quietSince = DateTime.UtcNow;
				if (!ran)
					Thread.Sleep (10);
			}
		}

		static void Command (string line)
		{
			int space = line.IndexOf (' ');
			string verb = space < 0 ? line : line.Substring (0, space);
			string rest = space < 0 ? "" : line.Substring (space + 1).Trim ();
			switch (verb) {
			case "tap":
				if (rest.StartsWith ("\"", StringComparison.Ordinal))
					TapText (Unquote (rest));
				else
					Tap (Find (rest));
				break;
			case "type": {
				int split = rest.IndexOf (' ');
				var view = Find (split < 0 ? rest : rest.Substring (0, split)) as EditText ?? throw new InputError ("not a text field: " + rest);
				view.RequestFocus ();
				view.Text = split < 0 ? "" : Unquote (rest.Substring (split + 1).Trim ());
				break;
			}
			case "back":
				if (Host.Popups.Count > 0)
					Host.Popups[Host.Popups.Count - 1].Dismiss ();
				else if (Host.Dialogs.Count > 0)
					Host.Dialogs[Host.Dialogs.Count - 1].OnBackPressed ();
				else
					Host.CurrentActivity?.OnBackPressed ();
				break;
			case "answer":
				if (Host.PendingRequests.Count == 0)
					Console.WriteLine ("no request is waiting for an answer");
				Host.AnswerPendingRequest (rest.Length == 0 ? null : Path.GetFullPath (Unquote (rest), startFolder));
				break;
			case "screen":
				PrintScreen ();
				break;
			case "png": {
				var parts = rest.Split (' ', StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length == 0)
					throw new InputError ("png <file> [idName]");
				SavePng (Path.GetFullPath (parts[0], startFolder), parts.Length > 1 ? Find (parts[1]) : null);
				break;
			}
			case "wait":
				break;
			default:
				Console.WriteLine ("commands: tap <idName> | tap \"<text>\" | type <idName> <text> | back | answer [<path>] | screen | png <file> [idName] | wait | quit");
				break;
			}
		}

		static string Unquote (string text) => text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring (1, text.Length - 2) : text;

		/// <summary>The windows a touch can reach, top first: popups, then the top dialog (it is modal), else the activity.</summary>
		static IEnumerable<View> TouchableWindows ()
		{
			for (int i = Host.Popups.Count - 1; i >= 0; i--)
				yield return Host.Popups[i].ContentView.RootView;
			if (Host.Dialogs.Count > 0)
				yield return Host.Dialogs[Host.Dialogs.Count - 1].Window.DecorView;
			else if (Host.CurrentActivity != null)
				yield return Host.CurrentActivity.Window.DecorView;
		}

		/// <summary>Shown views, parents before children.</summary>
		static IEnumerable<View> Shown (View view)
		{
			if (view.Visibility != ViewStates.Visible)
				yield break;
			yield return view;
			if (view is ViewGroup group)
				for (int i = 0; i < group.ChildCount; i++)
					foreach (var child in Shown (group.GetChildAt (i)))
						yield return child;
		}

		static View Find (string idName)
		{
			if (!idsByName.TryGetValue (idName, out int id))
				throw new InputError ("no such id: " + idName);
			return TouchableWindows ().SelectMany (Shown).FirstOrDefault (v => v.Id == id) ?? throw new InputError ("no shown view with id " + idName);
		}

		/// <summary>A tap on the view: an item of a list (not a button in it) is clicked as a list item; otherwise the touch goes to the view
		/// and, when it does not take it, to its parents in turn, as Android hands an unused touch up.</summary>
		static void Tap (View view)
		{
			for (View item = view; item?.Parent is View parent; item = parent) {
				if (parent is ListView list) {
					list.PerformItemClick (item, IndexOf (list, item), IndexOf (list, item));
					return;
				}
				if (item.Clickable)
					break;
			}
			long time = System.Environment.TickCount64;
			var r = new Rect ();
			view.GetGlobalVisibleRect (r);
			for (View target = view; target != null; target = target.Parent as View) {
				var at = new Rect ();
				target.GetGlobalVisibleRect (at);
				float x = r.Left - at.Left + view.Width / 2f, y = r.Top - at.Top + view.Height / 2f;
				if (target.DispatchTouchEvent (MotionEvent.Obtain (time, time, MotionEventActions.Down, x, y, 0))) {
					target.DispatchTouchEvent (MotionEvent.Obtain (time, time + 100, MotionEventActions.Up, x, y, 0));
					return;
				}
			}
			Console.WriteLine ("the tap was not taken");
		}

		static int IndexOf (ViewGroup group, View child)
		{
			for (int i = 0; i < group.ChildCount; i++)
				if (group.GetChildAt (i) == child)
					return i;
			return -1;
		}

		/// <summary>A tap on the shown text (a button, a list or menu item), else on a spinner's drop-down item with that text.</summary>
		static void TapText (string text)
		{
			var windows = TouchableWindows ().ToList ();
			var view = windows.SelectMany (Shown).OfType<TextView> ().FirstOrDefault (v => v.Text == text && !InSpinner (v));
			if (view != null) {
				Tap (view);
				return;
			}
			foreach (var spinner in windows.SelectMany (Shown).OfType<Spinner> ())
				for (int i = 0; i < (spinner.Adapter?.Count ?? 0); i++)
					if (TextOf (spinner.Adapter.GetDropDownView (i, null, spinner)) == text) {
						spinner.SetSelection (i);
						return;
					}
			throw new InputError ("no shown item with text \"" + text + "\"");
		}

		static bool InSpinner (View view)
		{
			for (var parent = view.Parent as View; parent != null; parent = parent.Parent as View)
				if (parent is Spinner)
					return true;
			return false;
		}

		static string TextOf (View view) => view is TextView text ? text.Text : view is ViewGroup group ? Enumerable.Range (0, group.ChildCount).Select (i => TextOf (group.GetChildAt (i))).FirstOrDefault (t => t != null) : null;

		static void PrintScreen ()
		{
			var text = new StringBuilder ();
			if (Host.CurrentActivity != null) {
				text.AppendLine ("activity " + Host.CurrentActivity.GetType ().Name);
				Print (text, Host.CurrentActivity.Window.DecorView, 1);
			}
			foreach (var dialog in Host.Dialogs) {
				text.AppendLine ("dialog " + dialog.GetType ().Name);
				Print (text, dialog.Window.DecorView, 1);
			}
			foreach (var popup in Host.Popups) {
				text.AppendLine ("popup");
				Print (text, popup.ContentView, 1);
			}
			foreach (var request in Host.PendingRequests)
				text.AppendLine ("waiting for an answer: " + (request.Intent.Action ?? "request") + " " + request.Intent.Type + " (request " + request.RequestCode + ")");
			for (; toastsShown < Host.Toasts.Count; toastsShown++)
				text.AppendLine ("toast: " + Host.Toasts[toastsShown]);
			Console.Write (text);
		}

		static void Print (StringBuilder text, View view, int depth)
		{
			if (view.Visibility != ViewStates.Visible)
				return;
			text.Append (' ', depth * 2).Append (view.GetType ().Name);
			if (namesById.TryGetValue (view.Id, out var name))
				text.Append (" #").Append (name);
			if (view is TextView textView && textView.Text.Length > 0)
				text.Append (" \"").Append (textView.Text.Replace ("\n", "\\n")).Append ('"');
			if (!view.Enabled)
				text.Append (" disabled");
			if (view is CompoundButton compound ? compound.Checked : view is CheckedTextView checkedText && checkedText.Checked)
				text.Append (" checked");
			text.AppendLine ();
			if (view is ViewGroup group)
				for (int i = 0; i < group.ChildCount; i++)
					Print (text, group.GetChildAt (i), depth + 1);
		}

		/// <summary>Draws the view, or the whole screen (the activity, then the dialogs and popups over it), into a PNG file.</summary>
		static void SavePng (string file, View view)
		{
			var roots = new List<View> ();
			if (view == null) {
				if (Host.CurrentActivity != null)
					roots.Add (Host.CurrentActivity.Window.DecorView);
				roots.AddRange (Host.Dialogs.Select (d => d.Window.DecorView));
				roots.AddRange (Host.Popups.Select (p => p.ContentView.RootView));
			}
			int width = view?.Width ?? Host.ScreenWidth, height = view?.Height ?? Host.ScreenHeight;
			if (width <= 0 || height <= 0)
				throw new InputError ("the view has no size");
			using (var bitmap = Bitmap.CreateBitmap (width, height, Bitmap.Config.Argb8888)) {
				var canvas = new Canvas (bitmap);
				canvas.DrawARGB (255, 255, 255, 255);
				if (view != null)
					view.Draw (canvas);
				foreach (var root in roots) {
					canvas.Save ();
					canvas.Translate (root.Left, root.Top);
					canvas.ClipRect (0, 0, root.Width, root.Height);
					root.Draw (canvas);
					canvas.Restore ();
				}
				using (var stream = File.Create (file))
					bitmap.Compress (Bitmap.CompressFormat.Png, 100, stream);
			}
			Console.WriteLine ("saved " + Path.GetFullPath (file));
		}
	}
}
