/*
 * Copies a stream's bytes to a local destination, given either as a file-system path or as an
 * Android content URI. Each constructor sets only one of the two, and Save tries the path first.
 */
using System;
using System.IO;
using Stream = System.IO.Stream;

namespace ProjectViewer_android.Classes.Utils;

public class LocalFileLocation : FileLocation
{
    public readonly Android.Net.Uri Uri;
    public readonly string Path;

    public bool IsCloud => false;

    public LocalFileLocation(Android.Net.Uri uri)
    {
        Uri = uri;
    }

    public LocalFileLocation(string path)
    {
        Path = path;
    }

    public void Save(Stream src, string contentType, bool overwrite)
    {
        Stream os;
        if (Path != null)
        {
            // FileMode.Create truncates an existing file; FileMode.CreateNew fails if the file already exists.
            os = new FileStream(Path, overwrite ? FileMode.Create : FileMode.CreateNew);
        }
        else if (Uri != null)
        {
            // The overwrite flag is not consulted on this branch.
            os = AppActivity.GlobalContext.ContentResolver.OpenOutputStream(Uri);
        }
        else
            throw new InvalidOperationException("No path or uri provided");

        using (var writer = new StreamWriter(os))
        {
            // Bytes go straight to the base stream, so the writer's text encoding is never
            // applied.
            src.CopyTo(writer.BaseStream);
            writer.Flush();
        }
    }
}
