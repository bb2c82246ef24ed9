/*
 * Writes a stream to local storage, addressed either by a file path or by an Android content URI.
 * Each constructor sets exactly one of the two targets.
 */
using ValdeTra.Mpp;
using Android.Net;
using System.IO;
using System;
using Android.Webkit;
using Android.Graphics;
using Velvario.HApp;
using PrinoZa.ShareUrl;

namespace ProjectViewer_android.Classes.Utils
{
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

        /// <summary>
        /// Path is checked before Uri. If neither is set, the method throws before anything is
        /// opened.
        /// </summary>
        public void Save(Stream src, string contentType, bool overwrite)
        {
            Stream dst;
            if (Path != null)
            {
                // FileMode.Create truncates an existing file or creates a new one.
                dst = new FileStream(Path, FileMode.Create);
            }
            else if (Uri != null)
            {
                dst = AppActivity.GlobalContext.ContentResolver.OpenOutputStream(Uri);
            }
            else
            {
                throw new InvalidOperationException("No path or uri provided");
            }

            // Disposing the writer also disposes the underlying destination stream, so the file or
            // content stream is closed here.
            using (StreamWriter writer = new StreamWriter(dst))
            {
                src.CopyTo(writer.BaseStream);
                writer.Flush();
            }
        }
    }
}
