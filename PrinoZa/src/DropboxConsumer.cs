using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PrinoZa
{
    /// <summary>
    /// Dropbox through the API v2. Items are addressed by path, so an item's id is its display
    /// path and the root folder is the empty path.
    /// </summary>
    public class DropboxConsumer : CloudStorageConsumer
    {
        public static string ApiUrl
        {
            get { return CloudServiceUrls.Map("https://api.dropboxapi.com/2/"); }
        }

        public static string ContentUrl
        {
            get { return CloudServiceUrls.Map("https://content.dropboxapi.com/2/"); }
        }

        public DropboxConsumer()
        {
            name = "Dropbox";
        }

        /// <summary>
        /// Asks for the current account; any failure, such as an expired token, gives false.
        /// </summary>
        public override bool TokenIsOk()
        {
            if (token.access_token == null) return false;
            try
            {
                CloudHttp.SendJson(HttpMethod.Post, ApiUrl + "users/get_current_account", token.access_token);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override string getRootFolderId()
        {
            return "";
        }

        /// <summary>
        /// Reads the first page of the folder's entries.
        /// </summary>
        public override List<CloudItem> ListFilesInFolder(string folderId, IEnumerable<string> fileExtensions)
        {
            var resp = CloudHttp.SendJson(HttpMethod.Post, ApiUrl + "files/list_folder", token.access_token, CloudHttp.JsonContent(new JObject(new JProperty("path", folderId))));
            return CloudHttp.FoldersThenMatchingFiles(resp["entries"].Select(item => ParseItem((JObject)item)), fileExtensions);
        }

        public override Stream GetDocument(string fileId)
        {
            return CloudHttp.SendForStream(HttpMethod.Post, ContentUrl + "files/download", token.access_token, null, ApiArg(new JObject(new JProperty("path", fileId))));
        }

        public override CloudItem GetFileMetadata(string fileId)
        {
            return ParseItem(CloudHttp.SendJson(HttpMethod.Post, ApiUrl + "files/get_metadata", token.access_token, CloudHttp.JsonContent(new JObject(new JProperty("path", fileId)))));
        }

        /// <summary>
        /// Uploads a new file into folderId (the root when null); a taken name is renamed by the
        /// service rather than overwritten.
        /// </summary>
        public override CloudItem SaveCreateDocument(Stream content, string fileName, string contentType = null, string folderId = null)
        {
            var path = (folderId ?? getRootFolderId()).TrimEnd('/') + "/" + fileName;
            return Upload(content, new JObject(new JProperty("path", path), new JProperty("mode", "add"), new JProperty("autorename", true)));
        }

        public override CloudItem SaveOverwriteDocument(Stream content, string fileId, string contentType = null)
        {
            if (content.CanSeek) content.Position = 0;
            return Upload(content, new JObject(new JProperty("path", fileId), new JProperty("mode", "overwrite")));
        }

        private CloudItem Upload(Stream content, JObject arg)
        {
            var body = new StreamContent(content);
            body.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            return ParseItem(CloudHttp.SendJson(HttpMethod.Post, ContentUrl + "files/upload", token.access_token, body, ApiArg(arg)));
        }

        /// <summary>
        /// The Dropbox-API-Arg header; it must be ASCII, so other characters are escaped.
        /// </summary>
        private static Dictionary<string, string> ApiArg(JObject arg)
        {
            var json = JsonConvert.SerializeObject(arg, new JsonSerializerSettings() { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii });
            return new Dictionary<string, string>() { { "Dropbox-API-Arg", json } };
        }

        private CloudItem ParseItem(JObject item)
        {
            var modified = item["server_modified"]?.ToString(Formatting.None).Trim('"');
            return new CloudItem()
            {
                Id = item["path_display"].ToString(),
                UniqueId = item["id"]?.ToString(),
                Name = item["name"].ToString(),
                FullPath = item["path_display"].ToString(),
                isFolder = item[".tag"]?.ToString() == "folder",
                cloudConsumer = name,
                fileVersion = item["rev"]?.ToString(),
                lastEdited = modified,
                lastEditedDate = CloudUtils.GetLastEditedDate(modified)
            };
        }
    }
}
