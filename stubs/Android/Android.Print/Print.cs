// Stand-in for the Android platform (Android.Print): the print service writes the adapter's document to a file; see README.
using System;
using System.IO;
using Android.Graphics.Pdf;
using Android.OS;

namespace Android.Print
{
	public enum PrintColorMode { Monochrome = 1, Color = 2 }
	public enum PrintContentType { Unknown = -1, Document = 0, Photo = 1 }

	public sealed class PageRange : Java.Lang.Object
	{
		public PageRange (int start, int end) { Start = start; End = end; }
		public static readonly PageRange AllPages = new PageRange (0, int.MaxValue);
		public int Start { get; }
		public int End { get; }
		public override bool Equals (object obj) => obj is PageRange r && r.Start == Start && r.End == End;
		public override int GetHashCode () => Start * 31 + End;
	}

	public sealed class PrintAttributes : Java.Lang.Object
	{
		PrintAttributes () { }

		MediaSize mediaSize = MediaSize.IsoA4;
		Margins minMargins = Margins.NoMargins;
		public PrintColorMode ColorMode { get; private set; } = PrintColorMode.Color;
		public MediaSize GetMediaSize () => mediaSize;
		public Margins MinMargins => minMargins;

		public sealed class MediaSize : Java.Lang.Object
		{
			public MediaSize (string id, string label, int widthMils, int heightMils) { Id = id; Label = label; WidthMils = widthMils; HeightMils = heightMils; }
			public string Id { get; }
			public string Label { get; }
			public int WidthMils { get; }
			public int HeightMils { get; }
			public bool IsPortrait => HeightMils >= WidthMils;
			public static readonly MediaSize IsoA4 = new MediaSize ("ISO_A4", "A4", 8268, 11693);
			public static readonly MediaSize IsoA3 = new MediaSize ("ISO_A3", "A3", 11693, 16535);
		}

		public sealed class Margins : Java.Lang.Object
		{
			/// <summary>
			/// The margin values are discarded, so every Margins is alike, whereas Android keeps
			/// them and returns them from its getters.
			/// </summary>
			public Margins (int leftMils, int topMils, int rightMils, int bottomMils) { }
			public static readonly Margins NoMargins = new Margins (0, 0, 0, 0);
		}

		public sealed class Builder : Java.Lang.Object
		{
			readonly PrintAttributes attributes = new PrintAttributes ();
			public Builder SetMediaSize (MediaSize mediaSize) { attributes.mediaSize = mediaSize; return this; }
			public Builder SetMinMargins (Margins margins) { attributes.minMargins = margins; return this; }
			public Builder SetColorMode (PrintColorMode colorMode) { attributes.ColorMode = colorMode; return this; }
			public PrintAttributes Build () => attributes;
		}
	}

	public sealed class PrintDocumentInfo : Java.Lang.Object
	{
		PrintDocumentInfo (string name) { Name = name; }
		public string Name { get; }
		public PrintContentType ContentType { get; private set; }
		public int PageCount { get; private set; } = -1;

		public sealed class Builder : Java.Lang.Object
		{
			readonly PrintDocumentInfo info;
			public Builder (string name) { info = new PrintDocumentInfo (name); }
			public Builder SetContentType (PrintContentType type) { info.ContentType = type; return this; }
			public Builder SetPageCount (int pageCount) { info.PageCount = pageCount; return this; }
			public PrintDocumentInfo Build () => info;
		}
	}

	public abstract class PrintDocumentAdapter : Java.Lang.Object
	{
		public virtual void OnStart () { }
		public abstract void OnLayout (PrintAttributes oldAttributes, PrintAttributes newAttributes, CancellationSignal cancellationSignal, LayoutResultCallback callback, Bundle extras);
		public abstract void OnWrite (PageRange[] pages, ParcelFileDescriptor destination, CancellationSignal cancellationSignal, WriteResultCallback callback);
		public virtual void OnFinish () { }

		public class LayoutResultCallback : Java.Lang.Object
		{
			internal Action<PrintDocumentInfo> Finished;
			internal Action<string> Failed;
			public virtual void OnLayoutFinished (PrintDocumentInfo info, bool changed) => Finished?.Invoke (info);
			public virtual void OnLayoutFailed (string error) => Failed?.Invoke (error);
			public virtual void OnLayoutCancelled () => Failed?.Invoke ("cancelled");
		}

		public class WriteResultCallback : Java.Lang.Object
		{
			internal Action<PageRange[]> Finished;
			internal Action<string> Failed;
			public virtual void OnWriteFinished (PageRange[] pages) => Finished?.Invoke (pages);
			public virtual void OnWriteFailed (string error) => Failed?.Invoke (error);
			public virtual void OnWriteCancelled () => Failed?.Invoke ("cancelled");
		}
	}

	/// <summary>One print job: where its document went, or why it failed.</summary>
	public sealed class PrintJob : Java.Lang.Object
	{
		internal PrintJob (string name, string path) { Name = name; Path = path; }
		public string Name { get; }
		public string Path { get; }
		public bool IsCompleted { get; internal set; }
		public string Error { get; internal set; }
	}

	/// <summary>The print service: lays out and writes the document to &lt;storage&gt;/Print/&lt;job&gt;.pdf.</summary>
	public class PrintManager : Java.Lang.Object
	{
		public PrintJob Print (string printJobName, PrintDocumentAdapter documentAdapter, PrintAttributes attributes)
		{
			var folder = System.IO.Path.Combine (App.Host.ExternalStorage, "Print");
			Directory.CreateDirectory (folder);
			var name = string.Join ("_", (printJobName ?? "print").Split (System.IO.Path.GetInvalidFileNameChars ()));
			var job = new PrintJob (printJobName, System.IO.Path.Combine (folder, name + ".pdf"));
			App.Host.PrintJobs.Add (job);
			attributes = attributes ?? new PrintAttributes.Builder ().Build ();
			var cancel = new CancellationSignal ();
			var write = new PrintDocumentAdapter.WriteResultCallback {
				Finished = pages => { job.IsCompleted = true; documentAdapter.OnFinish (); },
				Failed = error => { job.Error = error ?? "failed"; documentAdapter.OnFinish (); },
			};
			var layout = new PrintDocumentAdapter.LayoutResultCallback {
				Finished = info => documentAdapter.OnWrite (new[] { PageRange.AllPages }, ParcelFileDescriptor.ForPath (job.Path), cancel, write),
				Failed = error => { job.Error = error ?? "failed"; documentAdapter.OnFinish (); },
			};
			// OnStart and OnLayout run on the calling thread before Print returns, with no print
			// dialog, and the write always asks for all pages. Android calls the adapter later,
			// after the user confirms its print dialog, and writes the pages chosen there.
			documentAdapter.OnStart ();
			documentAdapter.OnLayout (null, attributes, cancel, layout, new Bundle ());
			return job;
		}
	}
}

namespace Android.Print.Pdf
{
	/// <summary>A PDF whose pages have the print attributes' media size (in points).</summary>
	public class PrintedPdfDocument : PdfDocument
	{
		readonly int width, height;

		public PrintedPdfDocument (Content.Context context, PrintAttributes attributes)
		{
			var size = attributes.GetMediaSize ();
			width = (int) (size.WidthMils / 1000f * 72);
			height = (int) (size.HeightMils / 1000f * 72);
		}

		public int PageWidth => width;
		public int PageHeight => height;
		public Page StartPage (int pageNumber) => StartPage (new PageInfo.Builder (width, height, pageNumber).Create ());
	}
}
