/*
 * Save target that reports whether it is a cloud location and writes a stream with a content type
 * and an overwrite flag.
 */
using System.IO;

namespace ProjectViewer_android.Classes.Utils
{
    public interface FileLocation
    {
        bool IsCloud { get; }
        void Save(
               Stream src,
               string contentType,
               bool overwrite);
    } //eof class 
} //eof namespace
