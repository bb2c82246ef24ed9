using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;

namespace PrinoZa
{
    /// <summary>
    /// The bearer-token HTTP calls of the REST consumers (Google Drive, Dropbox, Box). A status
    /// other than 2xx throws HttpRequestException carrying the status code.
    /// </summary>
    internal static class CloudHttp
    {
        private static readonly HttpClient client = new HttpClient();

        internal static HttpResponseMessage Send(HttpMethod method, string url, string accessToken, HttpContent content = null, IDictionary<string, string> headers = null)
        {
            var request = new HttpRequestMessage(method, url) { Content = content };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            if (headers != null)
                foreach (var header in headers)
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);

            var response = client.Send(request);
            response.EnsureSuccessStatusCode();
            return response;
        }

        internal static JObject SendJson(HttpMethod method, string url, string accessToken, HttpContent content = null, IDictionary<string, string> headers = null)
        {
            using (var response = Send(method, url, accessToken, content, headers))
                return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// The whole body, copied to a stream that starts at position zero.
        /// </summary>
        internal static Stream SendForStream(HttpMethod method, string url, string accessToken, HttpContent content = null, IDictionary<string, string> headers = null)
        {
            using (var response = Send(method, url, accessToken, content, headers))
                return new MemoryStream(response.Content.ReadAsByteArrayAsync().Result);
        }

        internal static StringContent JsonContent(JToken body)
        {
            return new StringContent(body.ToString(Newtonsoft.Json.Formatting.None), System.Text.Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Folders first in the order given, then the files whose names end with one of the
        /// extensions (case ignored), as the other consumers list them.
        /// </summary>
        internal static List<CloudItem> FoldersThenMatchingFiles(IEnumerable<CloudItem> items, IEnumerable<string> fileExtensions)
        {
            var folders = new List<CloudItem>();
            var files = new List<CloudItem>();
            foreach (var item in items)
            {
                if (item.isFolder)
                    folders.Add(item);
                else
                    foreach (var extension in fileExtensions)
                        if (item.Name.ToLower().EndsWith(extension.ToLower()))
                        {
                            files.Add(item);
                            break;
                        }
            }
            folders.AddRange(files);
            return folders;
        }
    }
}
