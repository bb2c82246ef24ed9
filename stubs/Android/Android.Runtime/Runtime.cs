// Stand-in for the Android platform (Xamarin.Android runtime): not the real Android; see README.
using System;

namespace Android.Runtime
{
	public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

	[AttributeUsage (AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
	public sealed class GeneratedEnumAttribute : Attribute { }

	public class RaiseThrowableEventArgs : EventArgs
	{
		public RaiseThrowableEventArgs (Exception e) { Exception = e; }
		public Exception Exception { get; }
		public bool Handled { get; set; }
	}

	/// <summary>Unhandled exceptions of the UI queue are raised here.</summary>
	public static class AndroidEnvironment
	{
		public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

		/// <summary>Raises the handlers; returns true when one of them handled the exception.</summary>
		public static bool RaiseThrowable (Exception e)
		{
			var args = new RaiseThrowableEventArgs (e);
			UnhandledExceptionRaiser?.Invoke (null, args);
			return args.Handled;
		}
	}

	/// <summary>A Java OutputStream seen as a .NET stream (write only).</summary>
	public class OutputStreamInvoker : System.IO.Stream
	{
		readonly System.IO.Stream stream;
		public OutputStreamInvoker (Java.IO.OutputStream stream) { this.stream = stream.BaseStream; }
		public override bool CanRead => false;
		public override bool CanSeek => false;
		public override bool CanWrite => true;
		public override long Length => throw new NotSupportedException ();
		public override long Position { get => throw new NotSupportedException (); set => throw new NotSupportedException (); }
		public override void Write (byte[] buffer, int offset, int count) => stream.Write (buffer, offset, count);
		public override void Flush () => stream.Flush ();
		public override int Read (byte[] buffer, int offset, int count) => throw new NotSupportedException ();
		public override long Seek (long offset, System.IO.SeekOrigin origin) => throw new NotSupportedException ();
		public override void SetLength (long value) => throw new NotSupportedException ();
		protected override void Dispose (bool disposing) { if (disposing) stream.Dispose (); base.Dispose (disposing); }
	}
}
