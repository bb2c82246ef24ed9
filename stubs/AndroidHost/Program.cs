// Stand-in for the Android device: starts the app's launcher activity on the Android stand-in and turns input lines into touches; it does the host's part and nothing more.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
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
		static readonly Dictionary<string, int> idsByName = new Dictionary<string, int> ();
		static readonly Dictionary<string, int> idsByAnyCase = new Dictionary<string, int> (StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<int, string> namesById = new Dictionary<int, string> ();
		static int toastsShown, intentsShown, sharesAnswered;
		static Spinner dropDown;
		static string startFolder;

		static int Main (string[] args)
		{
			bool phone = args.Contains ("--phone");
			int scriptAt = Array.IndexOf (args, "--script"), viewAt = Array.IndexOf (args, "--view");
			TextReader input = scriptAt >= 0 && scriptAt + 1 < args.Length ? new StreamReader (args[scriptAt + 1]) : Console.In;
			bool echo = input != Console.In;
			// file names the user types are read from where the device was started; the app keeps the files it
			// names without a folder (Settings.ini, its crash copy) in its own data folder, as on Android
			startFolder = Directory.GetCurrentDirectory ();
			Directory.CreateDirectory (Host.DataDirectory);
			Directory.SetCurrentDirectory (Host.DataDirectory);

			Host.SetDefaultLocale ();

			// a tablet in landscape (800 dp high), or a phone in portrait (360 dp wide)
			Host.ScreenWidth = phone ? 1080 : 1920;
			Host.ScreenHeight = phone ? 1920 : 1200;
			Host.Density = phone ? 3f : 1.5f;

			var launcher = FindLauncher (Path.Combine (Host.ContentRoot, "AndroidManifest.xml"));
			Host.AppAssembly = launcher.Assembly;
			ReadIds (launcher.Assembly.GetType (launcher.Namespace.Split ('.')[0] + ".Resource+Id"));
			ReadIds (typeof (Android.Resource.Id));

			// --view <file>: another app hands the file over, as ACTION_VIEW with its address
			Intent view = viewAt >= 0 && viewAt + 1 < args.Length
				? new Intent (Intent.ActionView, Android.Net.Uri.FromFile (new Java.IO.File (Path.GetFullPath (args[viewAt + 1], startFolder)))) : null;
			Run (() => Host.Launch (launcher, view));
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
				if (Host.InBackground) {
					// the app went behind other apps; the user opens it again before touching it
					Console.WriteLine ("the app comes back to the front");
					Run (Host.BringToFront);
				}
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
				idsByAnyCase[field.Name] = id;
				if (!namesById.ContainsKey (id))
					namesById[id] = field.Name;
			}
		}

		/// <summary>Does one input, then runs the UI queue until idle and shows the next frame; a crash goes to the app's handler
		/// as on Android (the UI queue hands its own crashes to it).</summary>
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
					Frame ();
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

		/// <summary>The next frame: every window is laid out and drawn, as the screen is after each input.</summary>
		static void Frame ()
		{
			try {
				ViewTreeObserver.PerformTraversal ();
				using (var bitmap = Bitmap.CreateBitmap (Host.ScreenWidth, Host.ScreenHeight, Bitmap.Config.Argb8888))
					DrawScreen (new Canvas (bitmap));
			} catch (Exception e) {
				if (!Android.Runtime.AndroidEnvironment.RaiseThrowable (e))
					Console.WriteLine ("unhandled exception while drawing: " + e);
			}
		}

		/// <summary>Runs the UI queue for a while, as time passes during a gesture.</summary>
		static void RunFor (int millis)
		{
			var end = DateTime.UtcNow.AddMilliseconds (millis);
			while (DateTime.UtcNow < end)
				if (UiQueue.RunPending () == 0)
					Thread.Sleep (10);
		}

		static void Command (string line)
		{
			int space = line.IndexOf (' ');
			string verb = space < 0 ? line : line.Substring (0, space);
			string rest = space < 0 ? "" : line.Substring (space + 1).Trim ();
			var open = dropDown;
			dropDown = null;
			switch (verb) {
			case "tap":
				if (rest.StartsWith ("\"", StringComparison.Ordinal))
					TapText (Unquote (rest), open);
				else if (Find (rest) is Spinner spinner && spinner.Enabled)
					dropDown = spinner; // its drop-down list opens: the next tap "<text>" picks from it
				else
					Tap (Find (rest));
				break;
			case "type": {
				int split = rest.IndexOf (' ');
				var named = FindOrNull (split < 0 ? rest : rest.Substring (0, split)) as EditText;
				var view = named ?? FocusedField () ?? throw new InputError ("no text field: type <idName> <text>, or type <text> into the focused field");
				view.RequestFocus ();
				view.Text = Unquote (named == null ? rest : split < 0 ? "" : rest.Substring (split + 1).Trim ());
				break;
			}
			case "touch":
			case "doubletap":
			case "longpress":
			case "swipe": {
				var at = rest.Split (' ', StringSplitOptions.RemoveEmptyEntries).Select (n => float.TryParse (n, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : float.NaN).ToArray ();
				if (at.Length != (verb == "swipe" ? 4 : 2) || at.Any (float.IsNaN))
					throw new InputError (verb == "swipe" ? "swipe <x1> <y1> <x2> <y2>" : verb + " <x> <y>");
				Gesture (verb, at);
				break;
			}
			case "submit": {
				var page = TouchableWindows ().SelectMany (Shown).OfType<Android.Webkit.WebView> ().FirstOrDefault () ?? throw new InputError ("no web page is shown");
				var values = new Dictionary<string, string> ();
				foreach (Match field in Regex.Matches (rest, "([^\\s=]+)=(\"[^\"]*\"|\\S*)"))
					values[field.Groups[1].Value] = Unquote (field.Groups[2].Value);
				if (!page.SubmitForm (values))
					throw new InputError ("the page has no form");
				break;
			}
			case "back":
				if (Host.Windows.LastOrDefault () is PopupWindow popup)
					popup.Dismiss ();
				else if (Host.Windows.LastOrDefault () is Dialog dialog)
					dialog.OnBackPressed ();
				else
					Host.CurrentActivity?.OnBackPressed ();
				break;
			case "answer": {
				string path = rest.Length == 0 ? null : Path.GetFullPath (Unquote (rest), startFolder);
				var share = WaitingShares ().FirstOrDefault ();
				if (Host.PendingRequests.Count > 0)
					Host.AnswerPendingRequest (path);
				else if (share == null)
					Console.WriteLine ("no request is waiting for an answer");
				else {
					// the app the user shares with keeps the attached file (or the text) as that file
					sharesAnswered++;
					if (path == null)
						break;
					if (share.Target.GetParcelableExtra (Intent.ExtraStream) is Android.Net.Uri file)
						File.Copy (file.Path, path, true);
					else
						File.WriteAllText (path, share.Target.GetStringExtra (Intent.ExtraText) ?? "");
					Console.WriteLine ("shared as " + path);
				}
				break;
			}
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
				Console.WriteLine ("commands: tap <idName> | tap \"<text>\" | type [<idName>] <text> | touch|doubletap|longpress <x> <y> | swipe <x1> <y1> <x2> <y2> | submit <name>=<value> ... | back | answer [<path>] | screen | png <file> [idName] | wait | quit");
				break;
			}
		}

		static string Unquote (string text) => text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring (1, text.Length - 2) : text;

		/// <summary>The windows a touch can reach, top first: the popups shown after the top dialog, then that dialog (it is modal), else the activity.</summary>
		static IEnumerable<View> TouchableWindows ()
		{
			foreach (var window in Host.TopWindows ())
				yield return window;
			if (Host.Dialogs.Count == 0 && Host.CurrentActivity != null)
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

		/// <summary>The shown view with that id name: the exact name first (btnOK and btnOk are different ids), else in any case.</summary>
		static View Find (string idName)
		{
			if (!idsByName.TryGetValue (idName, out int id) && !idsByAnyCase.TryGetValue (idName, out id))
				throw new InputError ("no such id: " + idName);
			return TouchableWindows ().SelectMany (Shown).FirstOrDefault (v => v.Id == id) ?? throw new InputError ("no shown view with id " + idName);
		}

		static View FindOrNull (string idName)
		{
			try {
				return Find (idName);
			} catch (InputError) {
				return null;
			}
		}

		/// <summary>The focused text field, else the only text field of the top dialog.</summary>
		static EditText FocusedField ()
		{
			var focused = TouchableWindows ().SelectMany (Shown).OfType<EditText> ().FirstOrDefault (v => v.IsFocused);
			if (focused != null || Host.Dialogs.Count == 0)
				return focused;
			var fields = Shown (Host.Dialogs[Host.Dialogs.Count - 1].Window.DecorView).OfType<EditText> ().ToList ();
			return fields.Count == 1 ? fields[0] : null;
		}

		/// <summary>Touches at screen coordinates, given to the top window that holds the first point in its own coordinates
		/// (the event's raw position stays the screen's): a tap, two taps in quick succession, a press held until the long press
		/// falls due, or a drag from one point to another.</summary>
		static void Gesture (string kind, float[] at)
		{
			if (DismissedPopup (null, at[0], at[1]))
				return;
			var window = TouchableWindows ().FirstOrDefault (w => at[0] >= w.Left && at[0] < w.Right && at[1] >= w.Top && at[1] < w.Bottom)
				?? throw new InputError ("no window takes touches there");
			var steps = new List<(MotionEventActions Action, float X, float Y, int Millis)> { (MotionEventActions.Down, at[0], at[1], 0) };
			if (kind == "doubletap")
				steps.AddRange (new[] { (MotionEventActions.Up, at[0], at[1], 50), (MotionEventActions.Down, at[0], at[1], 150), (MotionEventActions.Up, at[0], at[1], 200) });
			else if (kind == "swipe") {
				for (int i = 1; i <= 10; i++)
					steps.Add ((MotionEventActions.Move, at[0] + (at[2] - at[0]) * i / 10, at[1] + (at[3] - at[1]) * i / 10, i * 20));
				steps.Add ((MotionEventActions.Up, at[2], at[3], 220));
			} else
				steps.Add ((MotionEventActions.Up, at[0], at[1], kind == "longpress" ? 700 : 100));
			long start = System.Environment.TickCount64, down = start;
			int time = 0;
			foreach (var step in steps) {
				if (kind == "longpress" && step.Millis > time)
					RunFor (step.Millis - time);
				time = step.Millis;
				if (step.Action == MotionEventActions.Down)
					down = start + time;
				var e = MotionEvent.Obtain (down, start + time, step.Action, step.X, step.Y, 0);
				e.OffsetLocation (-window.Left, -window.Top);
				if (!window.DispatchTouchEvent (e) && step.Action == MotionEventActions.Down) {
					Console.WriteLine ("the touch was not taken");
					return;
				}
			}
		}

		/// <summary>A touch outside the top window, when it is a popup (on a view of another window, or at a point outside it): a focusable or
		/// outside-touchable popup is dismissed, and a focusable one (it takes every touch of the screen) lets the touch go no further, as on Android.</summary>
		static bool DismissedPopup (View target, float x, float y)
		{
			var popup = Host.Windows.LastOrDefault () as PopupWindow;
			var root = popup?.ContentView.RootView;
			if (popup == null || !(popup.Focusable || popup.OutsideTouchable)
				|| (target != null ? target.RootView == root : x >= root.Left && x < root.Right && y >= root.Top && y < root.Bottom))
				return false;
			popup.Dismiss ();
			return popup.Focusable;
		}

		/// <summary>A tap on the view: where a clickable view is drawn over its centre, the touch goes there (a full-size overlay takes it); an
		/// item of a list (not a button in it) is clicked as a list item; otherwise the touch goes to the view and, when it does not take
		/// it, to each parent's own handling in turn (not again to its children), as Android hands an unused touch up.</summary>
		static void Tap (View view)
		{
			if (DismissedPopup (view, 0, 0))
				return;
			var r = new Rect ();
			view.GetGlobalVisibleRect (r);
			float x = r.Left + view.Width / 2f, y = r.Top + view.Height / 2f;
			for (View item = view; item.Parent is ViewGroup parent; item = parent)
				for (int i = IndexOf (parent, item) + 1; i < parent.ChildCount; i++)
					if (TakesTouchAt (parent.GetChildAt (i), x, y)) {
						Gesture ("touch", new[] { x, y });
						return;
					}
			for (View item = view; item?.Parent is View parent; item = parent) {
				if (parent is ListView list) {
					list.PerformItemClick (item, IndexOf (list, item), IndexOf (list, item));
					return;
				}
				if (item.Clickable)
					break;
			}
			long time = System.Environment.TickCount64;
			for (View target = view; target != null; target = target.Parent as View) {
				var at = new Rect ();
				target.GetGlobalVisibleRect (at);
				var down = MotionEvent.Obtain (time, time, MotionEventActions.Down, x, y, 0);
				down.OffsetLocation (-at.Left, -at.Top);
				Func<MotionEvent, bool> send = target == view ? target.DispatchTouchEvent : target.DispatchToSelf;
				if (send (down)) {
					var up = MotionEvent.Obtain (time, time + 100, MotionEventActions.Up, x, y, 0);
					up.OffsetLocation (-at.Left, -at.Top);
					send (up);
					return;
				}
			}
			Console.WriteLine ("the tap was not taken");
		}

		/// <summary>Whether a shown, clickable view holds the screen point, found as a touch finds it: down through the views that hold it.</summary>
		static bool TakesTouchAt (View view, float x, float y)
		{
			var r = new Rect ();
			view.GetGlobalVisibleRect (r);
			return view.Visibility == ViewStates.Visible && r.Contains ((int) x, (int) y)
				&& (view.Clickable || view is ViewGroup group && Enumerable.Range (0, group.ChildCount).Any (i => TakesTouchAt (group.GetChildAt (i), x, y)));
		}

		static int IndexOf (ViewGroup group, View child)
		{
			for (int i = 0; i < group.ChildCount; i++)
				if (group.GetChildAt (i) == child)
					return i;
			return -1;
		}

		/// <summary>A tap on the shown text (a button, a list or menu item; of several, the one that takes the tap), else on the
		/// drop-down item with that text of an enabled spinner; an open drop-down list (a spinner just tapped) comes first.</summary>
		static void TapText (string text, Spinner open)
		{
			if (open != null && PickItem (open, text))
				return;
			var windows = TouchableWindows ().ToList ();
			var views = windows.SelectMany (Shown).OfType<TextView> ().Where (v => v.Text == text && !InSpinner (v)).ToList ();
			var view = views.FirstOrDefault (TakesTap) ?? views.FirstOrDefault ();
			if (view != null) {
				Tap (view);
				return;
			}
			foreach (var spinner in windows.SelectMany (Shown).OfType<Spinner> ().Where (s => s.Enabled))
				if (PickItem (spinner, text))
					return;
			throw new InputError ("no shown item with text \"" + text + "\"");
		}

		/// <summary>Picks the spinner's drop-down item with that text.</summary>
		static bool PickItem (Spinner spinner, string text)
		{
			for (int i = 0; i < (spinner.Adapter?.Count ?? 0); i++)
				if (TextOf (spinner.Adapter.GetDropDownView (i, null, spinner)) == text) {
					spinner.SetSelection (i);
					return true;
				}
			return false;
		}

		/// <summary>Whether the view, or a parent that a touch goes up to, is clickable, or it is an item of a list.</summary>
		static bool TakesTap (View view)
		{
			for (View v = view; v != null; v = v.Parent as View)
				if (v.Clickable || v.LongClickable || v.Parent is AdapterView)
					return true;
			return false;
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
			for (; intentsShown < Host.ExternalIntents.Count; intentsShown++)
				text.AppendLine ("sent to another app: " + Describe (Host.ExternalIntents[intentsShown]));
			foreach (var share in WaitingShares ())
				text.AppendLine ("waiting for an answer: share " + Describe (share));
			for (; toastsShown < Host.Toasts.Count; toastsShown++)
				text.AppendLine ("toast: " + Host.Toasts[toastsShown]);
			Console.Write (text);
		}

		/// <summary>What an intent for another app asks: action, address, type, subject, text and attached file.</summary>
		static string Describe (Intent intent)
		{
			var target = intent.Target;
			var parts = new List<string> { target.Action };
			if (target.DataString != null)
				parts.Add (target.DataString);
			if (target.Type != null)
				parts.Add (target.Type);
			if (target.GetStringExtra (Intent.ExtraSubject) is string subject)
				parts.Add ("subject \"" + subject + "\"");
			if (target.GetStringExtra (Intent.ExtraText) is string body)
				parts.Add ("text \"" + body.Replace ("\n", "\\n") + "\"");
			if (target.GetParcelableExtra (Intent.ExtraStream) is Android.Net.Uri file)
				parts.Add ("file " + file.Path);
			return (intent != target ? "(chooser) " : "") + string.Join (" ", parts);
		}

		/// <summary>Shares sent to other apps that wait for the user to pick where they go.</summary>
		static IEnumerable<Intent> WaitingShares () => Host.ExternalIntents.Where (i => i.Target.Action == Intent.ActionSend).Skip (sharesAnswered);

		static void Print (StringBuilder text, View view, int depth)
		{
			if (view.Visibility != ViewStates.Visible)
				return;
			text.Append (' ', depth * 2).Append (view.GetType ().Name);
			if (namesById.TryGetValue (view.Id, out var name))
				text.Append (" #").Append (name);
			if (view is TextView textView && textView.Text.Length > 0)
				text.Append (" \"").Append (textView.Text.Replace ("\n", "\\n")).Append ('"');
			if (view is Android.Webkit.WebView page && page.Url != null) {
				text.Append (" <").Append (page.Url).Append ('>');
				if (page.Form () is var form && form != null)
					text.Append (" form: ").Append (string.Join (" ", form.Value.Fields.Select (f => f.Key + "=" + f.Value)));
			}
			if (!view.Enabled)
				text.Append (" disabled");
			if (view is CompoundButton compound ? compound.Checked : view is CheckedTextView checkedText && checkedText.Checked)
				text.Append (" checked");
			text.AppendLine ();
			if (view is ViewGroup group)
				for (int i = 0; i < group.ChildCount; i++)
					Print (text, group.GetChildAt (i), depth + 1);
		}

		/// <summary>Draws the view, or the whole screen, into a PNG file.</summary>
		static void SavePng (string file, View view)
		{
			int width = view?.Width ?? Host.ScreenWidth, height = view?.Height ?? Host.ScreenHeight;
			if (width <= 0 || height <= 0)
				throw new InputError ("the view has no size");
			using (var bitmap = Bitmap.CreateBitmap (width, height, Bitmap.Config.Argb8888)) {
				var canvas = new Canvas (bitmap);
				if (view != null) {
					canvas.DrawARGB (255, 255, 255, 255);
					view.Draw (canvas);
				} else
					DrawScreen (canvas);
				using (var stream = File.Create (file))
					bitmap.Compress (Bitmap.CompressFormat.Png, 100, stream);
			}
			Console.WriteLine ("saved " + Path.GetFullPath (file));
		}

		/// <summary>The whole screen: the activity, then the dialogs and popups over it in the order shown.</summary>
		static void DrawScreen (Canvas canvas)
		{
			var roots = new List<View> ();
			if (Host.CurrentActivity != null)
				roots.Add (Host.CurrentActivity.Window.DecorView);
			roots.AddRange (Host.Windows.Select (Host.Root));
			canvas.DrawARGB (255, 255, 255, 255);
			foreach (var root in roots) {
				canvas.Save ();
				canvas.Translate (root.Left, root.Top);
				canvas.ClipRect (0, 0, root.Width, root.Height);
				root.Draw (canvas);
				canvas.Restore ();
			}
		}
	}
}
