using System.IO;
using System.Net;

namespace PrinoZa
{
    public static class HttpWebRequestExtensions
    {
        /// <summary>
        /// Sends the request and returns the body of its response; a refused request throws
        /// WebException.
        /// </summary>
        public static Stream GetResponseStream(this HttpWebRequest request)
        {
            return request.GetResponse().GetResponseStream();
        }
    }
}
