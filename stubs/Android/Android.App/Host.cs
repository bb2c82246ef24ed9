// Stand-in for the Android platform: the settings and records that the device program (stubs/AndroidHost) reads and sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Android.App
{
	/// <summary>What the device program sets before it starts the app, and what it reads back.</summary>
	public static class Host
	{
		/// <summary>The app's folder that holds Resources/ and Assets/ (env ANDROID_STANDIN_CONTENT_ROOT).</summary>
		public static string ContentRoot { get; set; } = System.Environment.GetEnvironmentVariable ("ANDROID_STANDIN_CONTENT_ROOT") ?? AppContext.BaseDirectory;
		/// <summary>The app's private data folder: shared preferences live here (env ANDROID_STANDIN_DATA_DIR).</summary>
		public static string DataDirectory { get; set; } = System.Environment.GetEnvironmentVariable ("ANDROID_STANDIN_DATA_DIR") ?? Path.Combine (Path.GetTempPath (), "android-standin-data");
		/// <summary>Public storage (Downloads and so on) and the print service's output (env ANDROID_STANDIN_STORAGE).</summary>
		public static string ExternalStorage { get; set; } = System.Environment.GetEnvironmentVariable ("ANDROID_STANDIN_STORAGE") ?? Path.Combine (Path.GetTempPath (), "android-standin-storage");
		public static string ResourcesFolder => Path.Combine (ContentRoot, "Resources");
		public static string AssetsFolder => Path.Combine (ContentRoot, "Assets");

		/// <summary>Screen size in pixels and density (1 = 160 dpi); a tablet in landscape by default.</summary>
		public static int ScreenWidth { get; set; } = 1920;
		public static int ScreenHeight { get; set; } = 1200;
		public static float Density { get; set; } = 1.5f;
		public static string PackageName { get; set; } = "com.projectviewer.android";

		/// <summary>An Android device always has a locale: the device program runs the app under en-US when the machine gives none
		/// (with the two percent digits that .NET's en-US has elsewhere; Linux's ICU data counts three).</summary>
		public static void SetDefaultLocale ()
		{
			if (System.Globalization.CultureInfo.CurrentCulture.Name != "")
				return;
			var culture = new System.Globalization.CultureInfo ("en-US");
			culture.NumberFormat.PercentDecimalDigits = 2;
			System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.CurrentCulture = culture;
		}

		/// <summary>The app's assembly, where the generated Resource class is; found among loaded assemblies when not set.</summary>
		public static Assembly AppAssembly { get; set; }

		/// <summary>Dialogs now showing, oldest first.</summary>
		public static readonly List<Dialog> Dialogs = new List<Dialog> ();
		/// <summary>Popup windows now showing.</summary>
		public static readonly List<Widget.PopupWindow> Popups = new List<Widget.PopupWindow> ();
		/// <summary>Dialogs and popup windows now showing, in the order shown: the last is on top.</summary>
		public static readonly List<object> Windows = new List<object> ();

		/// <summary>The root view of a window that Windows holds.</summary>
		public static Views.View Root (object window) => window is Dialog dialog ? dialog.Window.DecorView : ((Widget.PopupWindow) window).ContentView.RootView;

		/// <summary>The windows a touch can reach over the activity, top first: the popups shown after the top dialog, then that dialog (it is modal).</summary>
		public static IEnumerable<Views.View> TopWindows ()
		{
			for (int i = Windows.Count - 1; i >= 0; i--) {
				yield return Root (Windows[i]);
				if (Windows[i] is Dialog)
					yield break;
			}
		}
		/// <summary>Print jobs sent to the print service, with the file each one wrote.</summary>
		public static readonly List<Print.PrintJob> PrintJobs = new List<Print.PrintJob> ();
		/// <summary>Toast texts shown so far.</summary>
		public static readonly List<string> Toasts = new List<string> ();
		/// <summary>Intents meant for other apps (browser links and so on), in the order sent.</summary>
		public static readonly List<Content.Intent> ExternalIntents = new List<Content.Intent> ();
		/// <summary>Running activities, the visible one last.</summary>
		public static readonly List<Activity> Activities = new List<Activity> ();
		public static Activity CurrentActivity => Activities.Count == 0 ? null : Activities[Activities.Count - 1];

		/// <summary>A request for a result (a file picker) that waits for the user's answer.</summary>
		public sealed class PendingRequest
		{
			public Activity Activity;
			public Fragment Fragment;
			public int RequestCode;
			public Content.Intent Intent;
		}
		public static readonly List<PendingRequest> PendingRequests = new List<PendingRequest> ();

		/// <summary>Answers the oldest pending request: with a file path (Result.Ok) or, when path is null, Result.Canceled.</summary>
		public static void AnswerPendingRequest (string path)
		{
			if (PendingRequests.Count == 0)
				return;
			var request = PendingRequests[0];
			PendingRequests.RemoveAt (0);
			Content.Intent data = null;
			if (path != null) {
				data = new Content.Intent ();
				data.SetData (Net.Uri.FromFile (new Java.IO.File (Path.GetFullPath (path))));
			}
			var result = path != null ? Result.Ok : Result.Canceled;
			if (request.Fragment != null)
				request.Fragment.OnActivityResult (request.RequestCode, result, data);
			else
				request.Activity.DeliverResult (request.RequestCode, result, data);
		}

		/// <summary>True while the app's task is behind other apps (MoveTaskToBack); BringToFront brings it back.</summary>
		public static bool InBackground => CurrentActivity?.inBackground == true;
		public static void BringToFront () => CurrentActivity?.BringToFront ();

		/// <summary>Starts an activity of the given type the way the launcher does.</summary>
		public static Activity Launch (Type activityType, Content.Intent intent = null)
		{
			intent = intent ?? new Content.Intent (Content.Intent.ActionMain);
			intent.Component = activityType;
			return Activity.Start (intent);
		}

		static readonly Dictionary<string, Type> foundTypes = new Dictionary<string, Type> ();

		internal static Type FindAppType (string fullName, bool ignoreCase)
		{
			lock (foundTypes) {
				if (foundTypes.TryGetValue (fullName, out var found))
					return found;
				foreach (var assembly in AppAssemblies ()) {
					var type = assembly.GetType (fullName, false, ignoreCase);
					if (type != null)
						return foundTypes[fullName] = type;
				}
				return null;
			}
		}

		internal static IEnumerable<Assembly> AppAssemblies ()
		{
			if (AppAssembly != null)
				yield return AppAssembly;
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies ())
				if (assembly != AppAssembly && !assembly.IsDynamic)
					yield return assembly;
		}
	}

	/// <summary>The one UI thread: work posted by RunOnUiThread and Handler runs when the device loop calls RunPending.</summary>
	public static class UiQueue
	{
		sealed class Item
		{
			public Action Action;
			public DateTime Due;
			public long Order;
		}

		static readonly object gate = new object ();
		static readonly List<Item> items = new List<Item> ();
		static long order;
		static System.Threading.Thread uiThread;

		/// <summary>True on the thread that runs the queue.</summary>
		public static bool IsUiThread => uiThread == null || uiThread == System.Threading.Thread.CurrentThread;

		/// <summary>Marks the UI thread and gives it the queue's SynchronizationContext, so that an await on it comes back to
		/// the queue and an exception of an async void method reaches AndroidEnvironment, as on Android's main looper.</summary>
		internal static void MarkUiThread ()
		{
			if (uiThread == null)
				uiThread = System.Threading.Thread.CurrentThread;
			if (uiThread == System.Threading.Thread.CurrentThread && !(System.Threading.SynchronizationContext.Current is Context))
				System.Threading.SynchronizationContext.SetSynchronizationContext (new Context ());
		}

		sealed class Context : System.Threading.SynchronizationContext
		{
			public override void Post (System.Threading.SendOrPostCallback d, object state) => UiQueue.Post (() => d (state));
			public override System.Threading.SynchronizationContext CreateCopy () => this;
		}

		public static void Post (Action action) => PostDelayed (action, 0);

		public static void PostDelayed (Action action, long delayMillis)
		{
			lock (gate)
				items.Add (new Item { Action = action, Due = DateTime.UtcNow.AddMilliseconds (delayMillis), Order = order++ });
		}

		/// <summary>Number of queued items, due or not.</summary>
		public static int Count { get { lock (gate) return items.Count; } }

		/// <summary>Runs every item that is due (including items that these post and that are due); returns how many ran.
		/// With waitForDelayed, also waits for delayed items up to maxWait.</summary>
		public static int RunPending (bool waitForDelayed = false, int maxWaitMillis = 5000)
		{
			MarkUiThread ();
			int ran = 0;
			var deadline = DateTime.UtcNow.AddMilliseconds (maxWaitMillis);
			while (true) {
				Item next = null;
				lock (gate) {
					var now = DateTime.UtcNow;
					foreach (var item in items)
						if (item.Due <= now && (next == null || item.Order < next.Order))
							next = item;
					if (next != null)
						items.Remove (next);
				}
				if (next == null) {
					if (!waitForDelayed || Count == 0 || DateTime.UtcNow > deadline)
						return ran;
					System.Threading.Thread.Sleep (10);
					continue;
				}
				try {
					next.Action ();
				} catch (Exception e) {
					if (!Runtime.AndroidEnvironment.RaiseThrowable (e))
						throw;
				}
				ran++;
			}
		}
	}
}
