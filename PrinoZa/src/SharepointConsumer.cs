using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PrinoZa
{
    /// <summary>
    /// A SharePoint site (config.authorizeUri) reached through its REST API. The user signs in
    /// on the site in a web view; the FedAuth and rtFa session cookies are the credentials, and a
    /// form digest from _api/contextinfo accompanies every change. Items are addressed by their
    /// server-relative URL.
    /// </summary>
    public class SharepointConsumer : CloudStorageConsumer
    {
        public enum Versions
        {
            Online,
            Server
        }

        public Cookie FedAuth;
        public Cookie rtFa;

        public SharepointConsumer()
        {
            name = "SharePoint";
        }

        /// <summary>
        /// Online for a site on sharepoint.com (or no site yet), Server for any other host.
        /// </summary>
        public Versions Version
        {
            get
            {
                if (string.IsNullOrEmpty(config.authorizeUri)) return Versions.Online;
                return new Uri(config.authorizeUri).Host.EndsWith(".sharepoint.com", StringComparison.OrdinalIgnoreCase) ? Versions.Online : Versions.Server;
            }
        }

        public void SetAuthorizeUri(string uri)
        {
            config.authorizeUri = uri.TrimEnd('/');
        }

        /// <summary>
        /// Takes FedAuth and rtFa from a cookie header ("name=value; name=value").
        /// </summary>
        public void SetCredentials(string cookie, Uri uri)
        {
            foreach (var part in cookie.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = part.Trim().Split(new[] { '=' }, 2);
                if (pair.Length < 2) continue;
                if (pair[0] == "FedAuth")
                    FedAuth = new Cookie(pair[0], pair[1], "/", uri.Host);
                else if (pair[0] == "rtFa")
                    rtFa = new Cookie(pair[0], pair[1], "/", uri.Host);
            }
        }

        /// <summary>
        /// Sends the session cookies with the request.
        /// </summary>
        protected void AuthenticateRequest(ref HttpWebRequest request)
        {
            var site = new Uri(config.authorizeUri);
            request.CookieContainer = new CookieContainer();
            if (FedAuth != null) request.CookieContainer.Add(site, new Cookie(FedAuth.Name, FedAuth.Value));
            if (rtFa != null) request.CookieContainer.Add(site, new Cookie(rtFa.Name, rtFa.Value));
        }

        /// <summary>
        /// A fresh form digest for a request that changes data.
        /// </summary>
        protected string GetRequestDigestToken()
        {
            var json = Request("POST", config.authorizeUri + "/_api/contextinfo", new byte[0], false);
            return json["d"]["GetContextWebInformation"]["FormDigestValue"].ToString();
        }

        /// <summary>
        /// Without cookies, or when the site refuses them, the user has to sign in again.
        /// </summary>
        public override bool TokenIsOk()
        {
            if (FedAuth == null || string.IsNullOrEmpty(config.authorizeUri)) return false;
            try
            {
                Request("GET", config.authorizeUri + "/_api/web?$select=Title", null, false);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override string getRootFolderId()
        {
            return Request("GET", config.authorizeUri + "/_api/web?$select=ServerRelativeUrl", null, false)["d"]["ServerRelativeUrl"].ToString();
        }

        public override List<CloudItem> ListFilesInFolder(string folderId, IEnumerable<string> fileExtensions)
        {
            var folder = FolderUrl(folderId);
            var items = Request("GET", folder + "/Folders", null, false)["d"]["results"].Select(item => ParseItem((JObject)item, true))
                .Concat(Request("GET", folder + "/Files", null, false)["d"]["results"].Select(item => ParseItem((JObject)item, false)));
            return CloudHttp.FoldersThenMatchingFiles(items, fileExtensions);
        }

        public override Stream GetDocument(string fileId)
        {
            var request = CreateRequest("GET", FileUrl(fileId) + "/$value", false);
            using (var response = request.GetResponse())
            {
                var stream = new MemoryStream();
                response.GetResponseStream().CopyTo(stream);
                stream.Position = 0;
                return stream;
            }
        }

        public override CloudItem GetFileMetadata(string fileId)
        {
            return ParseItem((JObject)Request("GET", FileUrl(fileId), null, false)["d"], false);
        }

        /// <summary>
        /// Adds the file to folderId (the site root when null); a taken name is an error.
        /// </summary>
        public override CloudItem SaveCreateDocument(Stream content, string fileName, string contentType = null, string folderId = null)
        {
            var url = FolderUrl(folderId ?? getRootFolderId()) + "/Files/add(url='" + Quote(fileName) + "',overwrite=false)";
            return ParseItem((JObject)Request("POST", url, Drive365Consumer.ReadFully(content), true)["d"], false);
        }

        public override CloudItem SaveOverwriteDocument(Stream content, string fileId, string contentType = null)
        {
            if (content.CanSeek) content.Position = 0;
            var request = CreateRequest("POST", FileUrl(fileId) + "/$value", true);
            request.Headers["X-HTTP-Method"] = "PUT";
            Write(request, Drive365Consumer.ReadFully(content));
            request.GetResponse().Dispose();
            return GetFileMetadata(fileId);
        }

        private string FolderUrl(string serverRelativeUrl)
        {
            return config.authorizeUri + "/_api/web/GetFolderByServerRelativeUrl('" + Quote(serverRelativeUrl) + "')";
        }

        private string FileUrl(string serverRelativeUrl)
        {
            return config.authorizeUri + "/_api/web/GetFileByServerRelativeUrl('" + Quote(serverRelativeUrl) + "')";
        }

        /// <summary>
        /// An OData string literal inside a URL: quotes doubled, then escaped.
        /// </summary>
        private static string Quote(string value)
        {
            return Uri.EscapeDataString(value.Replace("'", "''"));
        }

        private HttpWebRequest CreateRequest(string method, string url, bool digest)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Accept = "application/json;odata=verbose";
            AuthenticateRequest(ref request);
            if (digest) request.Headers["X-RequestDigest"] = GetRequestDigestToken();
            return request;
        }

        private static void Write(HttpWebRequest request, byte[] body)
        {
            using (var requestStream = request.GetRequestStream())
                requestStream.Write(body, 0, body.Length);
        }

        /// <summary>
        /// Sends the request (with a body when one is given) and reads the verbose JSON answer.
        /// A refused request throws WebException.
        /// </summary>
        private JObject Request(string method, string url, byte[] body, bool digest)
        {
            var request = CreateRequest(method, url, digest);
            if (body != null) Write(request, body);
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return JObject.Parse(reader.ReadToEnd());
        }

        private CloudItem ParseItem(JObject item, bool isFolder)
        {
            var modified = item["TimeLastModified"]?.ToString(Formatting.None).Trim('"');
            return new CloudItem()
            {
                Id = item["ServerRelativeUrl"].ToString(),
                UniqueId = item["UniqueId"]?.ToString(),
                Name = item["Name"].ToString(),
                FullPath = item["ServerRelativeUrl"].ToString(),
                isFolder = isFolder,
                cloudConsumer = name,
                fileVersion = item["UIVersionLabel"]?.ToString(),
                lastEdited = modified,
                lastEditedDate = CloudUtils.GetLastEditedDate(modified)
            };
        }
    }
}
