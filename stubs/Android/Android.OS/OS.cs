// Stand-in for the Android platform (Android.OS): not the real Android; see README.
using System;
using System.Collections.Generic;

namespace Android.OS
{
	public class BaseBundle : Java.Lang.Object
	{
		protected readonly Dictionary<string, object> values = new Dictionary<string, object> ();
		public string GetString (string key) => values.TryGetValue (key, out var v) ? v as string : null;
		public void PutString (string key, string value) => values[key] = value;
	}

	public class Bundle : BaseBundle
	{
		public Bundle () { }
	}

	public class PersistableBundle : BaseBundle { }

	public enum BuildVersionCodes { JellyBean = 16, Kitkat = 19, Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33 }

	public static class Build
	{
		public static string Model => "StandIn";
		public static string Product => "standin";

		public static class VERSION
		{
			/// <summary>
			/// The version is fixed at Tiramisu (13) whatever machine runs it, whereas Android
			/// reports the device's own version.
			/// </summary>
			public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
			public static string Sdk => ((int) SdkInt).ToString ();
			public static string Release => "13";
		}
	}

	public sealed class Looper : Java.Lang.Object
	{
		public static Looper MainLooper { get; } = new Looper ();
	}

	/// <summary>Posts work on the UI queue.</summary>
	public class Handler : Java.Lang.Object
	{
		public Handler () { }
		/// <summary>
		/// The looper is ignored, so every post goes to the one UI queue.
		/// </summary>
		public Handler (Looper looper) { }
		public bool Post (Action action) { App.UiQueue.Post (action); return true; }
		public bool PostDelayed (Action action, long delayMillis) { App.UiQueue.PostDelayed (action, delayMillis); return true; }
	}

	public static class Environment
	{
		public static string DirectoryDownloads => "Download";

		public static Java.IO.File GetExternalStoragePublicDirectory (string type)
		{
			var path = System.IO.Path.Combine (App.Host.ExternalStorage, type);
			System.IO.Directory.CreateDirectory (path);
			return new Java.IO.File (path);
		}
	}

	public class CancellationSignal : Java.Lang.Object { }

	[Flags]
	public enum ParcelFileMode { ReadOnly = 0x10000000, WriteOnly = 0x20000000, ReadWrite = 0x30000000, Create = 0x08000000, Truncate = 0x04000000 }

	public class ParcelFileDescriptor : Java.Lang.Object
	{
		ParcelFileDescriptor (string path) { FileDescriptor = new Java.IO.FileDescriptor (path); }
		public Java.IO.FileDescriptor FileDescriptor { get; }
		public static ParcelFileDescriptor Open (Java.IO.File file, ParcelFileMode mode) => new ParcelFileDescriptor (file.AbsolutePath);
		internal static ParcelFileDescriptor ForPath (string path) => new ParcelFileDescriptor (path);
		public void Close () { }
	}
}

namespace Android.OS.Storage { static class NamespaceMarker { } }
namespace Android.OS.Strictmode { static class NamespaceMarker { } }
