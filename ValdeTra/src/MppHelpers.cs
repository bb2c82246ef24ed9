using System.Net;

namespace ValdeTra
{
    public static class MppHelpers
    {
        /// <summary>
        /// Sets a request header, also one that HttpWebRequest keeps in a property of its own
        /// (such as Host), which the Headers collection refuses.
        /// </summary>
        public static void SetHeader(this HttpWebRequest request, string name, string value)
        {
            if (name == "Host")
                request.Host = value;
            else
                request.Headers[name] = value;
        }
    }
}
