// Stand-in for the Android platform (Java runtime types as Xamarin binds them): not the real Android; see README.
using System;
using Android.Runtime;

namespace Java.Lang
{
	/// <summary>Base of every bound Java type.</summary>
	public class Object : IDisposable
	{
		public Object () { }
		public Object (IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }
		/// <summary>Non-zero while the object lives (as a Java peer's handle is), zero after Dispose.</summary>
		public IntPtr Handle { get; protected set; } = new IntPtr (1);
		public void Dispose () { Dispose (true); Handle = IntPtr.Zero; GC.SuppressFinalize (this); }
		protected virtual void Dispose (bool disposing) { }

		public static implicit operator Object (string value) => value == null ? null : new String (value);
		public static implicit operator Object (int value) => new Integer (value);
		public static implicit operator Object (bool value) => new Boolean (value);
		public static explicit operator string (Object value) => value?.ToString ();
		public static implicit operator Object (Object[] value) => value == null ? null : new JavaArray (value);
		public static explicit operator Object[] (Object value) => value == null ? null : ((JavaArray) value).Items;
	}

	/// <summary>A Java array of objects, as an object.</summary>
	sealed class JavaArray : Object
	{
		public readonly Object[] Items;
		public JavaArray (Object[] items) { Items = items; }
	}

	public interface ICharSequence
	{
		string ToString ();
	}

	public sealed class String : Object, ICharSequence
	{
		readonly string value;
		public String (string value) { this.value = value; }
		public override string ToString () => value;
		public override bool Equals (object obj) => obj is String s && s.value == value;
		public override int GetHashCode () => value?.GetHashCode () ?? 0;
	}

	public abstract class Number : Object
	{
		public abstract int IntValue ();
	}

	public sealed class Integer : Number
	{
		readonly int value;
		public Integer (int value) { this.value = value; }
		public override int IntValue () => value;
		public override string ToString () => value.ToString ();
		public override bool Equals (object obj) => obj is Integer i && i.value == value;
		public override int GetHashCode () => value;
	}

	/// <summary>
	/// Unlike java.lang.Boolean, this class does not override Equals, so two instances with the
	/// same value are not equal.
	/// </summary>
	public sealed class Boolean : Object
	{
		readonly bool value;
		public Boolean (bool value) { this.value = value; }
		public override string ToString () => value ? "true" : "false";
	}

	public class Throwable : Exception
	{
		public Throwable () { }
		public Throwable (string message) : base (message) { }
	}

	public class RuntimeException : Throwable
	{
		public RuntimeException () { }
		public RuntimeException (string message) : base (message) { }
	}

	public class IndexOutOfBoundsException : RuntimeException
	{
		public IndexOutOfBoundsException (string message) : base (message) { }
	}

	public static class Math
	{
		public static double Floor (double a) => System.Math.Floor (a);
		public static double Ceil (double a) => System.Math.Ceiling (a);
		/// <summary>
		/// For int.MinValue System.Math.Abs throws OverflowException, while Java's Math.abs returns
		/// int.MinValue unchanged.
		/// </summary>
		public static int Abs (int a) => System.Math.Abs (a);
		public static float Abs (float a) => System.Math.Abs (a);
		public static double Abs (double a) => System.Math.Abs (a);
		public static int Max (int a, int b) => System.Math.Max (a, b);
		public static float Max (float a, float b) => System.Math.Max (a, b);
		public static double Max (double a, double b) => System.Math.Max (a, b);
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		readonly string path;
		public File (string path) { this.path = path; }
		public string AbsolutePath => System.IO.Path.GetFullPath (path);
		public override string ToString () => path;
	}

	public class OutputStream : Java.Lang.Object
	{
		protected readonly System.IO.Stream stream;
		public OutputStream (System.IO.Stream stream) { this.stream = stream; }
		public System.IO.Stream BaseStream => stream;
	}

	public class FileOutputStream : OutputStream
	{
		/// <summary>
		/// The descriptor's path is created anew, which empties any existing file, unlike Java,
		/// which writes to the descriptor that is already open.
		/// </summary>
		public FileOutputStream (Java.IO.FileDescriptor fd) : base (fd.OpenWrite ()) { }
		public FileOutputStream (string path) : base (System.IO.File.Create (path)) { }
		public void Write (byte[] buffer) => stream.Write (buffer, 0, buffer.Length);
		public void Write (byte[] buffer, int offset, int count) => stream.Write (buffer, offset, count);
		public void Flush () => stream.Flush ();
		public void Close () => stream.Dispose ();
		protected override void Dispose (bool disposing) { if (disposing) stream.Dispose (); }
	}

	/// <summary>A file descriptor: here the path of the file it opens.</summary>
	public sealed class FileDescriptor : Java.Lang.Object
	{
		public FileDescriptor (string path) { Path = path; }
		public string Path { get; }
		internal System.IO.Stream OpenWrite () => System.IO.File.Create (Path);
	}
}

namespace Java.Util
{
	public sealed class Locale : Java.Lang.Object
	{
		readonly System.Globalization.CultureInfo culture;
		Locale (System.Globalization.CultureInfo culture) { this.culture = culture; }
		public static Locale Default => new Locale (System.Globalization.CultureInfo.CurrentCulture);
		public string Language => culture.TwoLetterISOLanguageName;
		public override string ToString () => culture.Name.Replace ('-', '_');
	}
}

namespace Java.Util.Concurrent.Atomic
{
	public class AtomicInteger : Java.Lang.Object
	{
		int value;
		public AtomicInteger (int initialValue) { value = initialValue; }
		public int Get () => System.Threading.Volatile.Read (ref value);
		public bool CompareAndSet (int expect, int update) => System.Threading.Interlocked.CompareExchange (ref value, update, expect) == expect;
	}
}

namespace Java.Security { static class NamespaceMarker { } }
