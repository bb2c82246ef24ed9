/*
 * Represents a non-cloud file location whose Save accepts a stream, content type and overwrite
 * flag but writes nothing.
 */
using ValdeTra.Mpp;
using Android.Content;
using System.IO;
using Android.Webkit;
using Android.Graphics;
using Velvario.HApp;
using PrinoZa.ShareUrl;

namespace ProjectViewer_android.Classes.Utils
{
    public class AssetsFileLocation : FileLocation
    {
        public bool IsCloud => false;

        public void Save(Stream src, string contentType, bool overwrite)
        {
        }
    }
}
