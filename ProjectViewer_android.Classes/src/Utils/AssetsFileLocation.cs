/*
 * Describes a local, non-cloud file location whose Save accepts the stream, content type and
 * overwrite flag but writes nothing.
 */
using System.IO;
using PrinoZa;
using ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions;

namespace ProjectViewer_android.Classes.Utils
{
    public class AssetsFileLocation : FileLocation
    {
        public bool IsCloud
        {
            get { return false; }
        }

        public void Save(Stream src, string contentType, bool overwrite)
        {

        }
    }
}
