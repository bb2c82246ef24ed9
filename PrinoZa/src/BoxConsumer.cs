/*
 * Carries out the cloud-storage operations against Box's REST API 2.0, sending every call through
 * CloudHttp with token.access_token. Listing, metadata and downloads go to the API host and
 * uploads go to the upload host; both hosts are mapped through CloudServiceUrls.Map. Creating and
 * overwriting share Upload. Every JSON item returned, whether from a listing or an upload, becomes
 * a CloudItem in ParseItem.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;

namespace PrinoZa
{
    /// <summary>
    /// Box through the content API 2.0. The root folder has the id "0".
    /// </summary>
    public class BoxConsumer : CloudStorageConsumer
    {
        /// <summary>
        /// These are the only properties ParseItem reads; the listing and metadata requests ask Box
        /// for just these.
        /// </summary>
        private const string Fields = "id,name,type,modified_at,etag";

        public static string ApiUrl
        {
            get { return CloudServiceUrls.Map("https://api.box.com/2.0/"); }
        }

        public static string UploadUrl
        {
            get { return CloudServiceUrls.Map("https://upload.box.com/api/2.0/"); }
        }

        public BoxConsumer()
        {
            name = "Box";
        }

        /// <summary>
        /// Asks for the signed-in user; any failure, such as an expired token, gives false.
        /// </summary>
        public override bool TokenIsOk()
        {
            if (token.access_token == null) return false;
            try
            {
                // The response is ignored: whether this call throws is the whole test.
                CloudHttp.SendJson(HttpMethod.Get, ApiUrl + "users/me", token.access_token);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override string getRootFolderId()
        {
            return "0";
        }

        public override List<CloudItem> ListFilesInFolder(string folderId, IEnumerable<string> fileExtensions)
        {
            var resp = CloudHttp.SendJson(HttpMethod.Get, ApiUrl + "folders/" + folderId + "/items?limit=1000&fields=" + Fields, token.access_token);
            return CloudHttp.FoldersThenMatchingFiles(resp["entries"].Select(item => ParseItem((JObject)item)), fileExtensions);
        }

        public override Stream GetDocument(string fileId)
        {
            return CloudHttp.SendForStream(HttpMethod.Get, ApiUrl + "files/" + fileId + "/content", token.access_token);
        }

        public override CloudItem GetFileMetadata(string fileId)
        {
            return ParseItem(CloudHttp.SendJson(HttpMethod.Get, ApiUrl + "files/" + fileId + "?fields=" + Fields, token.access_token));
        }

        /// <summary>
        /// Uploads a new file into folderId (the root when null); Box refuses a name that is
        /// already taken in the folder.
        /// </summary>
        public override CloudItem SaveCreateDocument(Stream content, string fileName, string contentType = null, string folderId = null)
        {
            // A null folderId falls back to the root id "0".
            var attributes = new JObject(new JProperty("name", fileName), new JProperty("parent", new JObject(new JProperty("id", folderId ?? getRootFolderId()))));
            return Upload(UploadUrl + "files/content", content, fileName, attributes);
        }

        /// <summary>
        /// Uploads a new version of the file.
        /// </summary>
        public override CloudItem SaveOverwriteDocument(Stream content, string fileId, string contentType = null)
        {
            // A seekable stream is rewound so the whole content is sent, even if the caller has
            // just written it. Any other stream is sent from its current position.
            if (content.CanSeek) content.Position = 0;
            // The file id in the URL chooses the file, so no attributes part is sent, and "file"
            // is only the multipart part's file name.
            return Upload(UploadUrl + "files/" + fileId + "/content", content, "file", null);
        }

        private CloudItem Upload(string url, Stream content, string fileName, JObject attributes)
        {
            var body = new MultipartFormDataContent();
            if (attributes != null)
                body.Add(new StringContent(attributes.ToString(Newtonsoft.Json.Formatting.None)), "attributes");
            var file = new StreamContent(content);
            file.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            body.Add(file, "file", fileName);

            var resp = CloudHttp.SendJson(HttpMethod.Post, url, token.access_token, body);
            // Box answers an upload with an entries collection; the first entry is the stored
            // file.
            return ParseItem((JObject)resp["entries"][0]);
        }

        private CloudItem ParseItem(JObject item)
        {
            // Writing the token as JSON and trimming the quotes gives ISO-style text even when
            // Json.NET has read the value as a date. A missing field gives null.
            var modified = item["modified_at"]?.ToString(Newtonsoft.Json.Formatting.None).Trim('"');
            return new CloudItem()
            {
                Id = item["id"].ToString(),
                UniqueId = item["id"].ToString(),
                Name = item["name"].ToString(),
                isFolder = item["type"]?.ToString() == "folder",
                cloudConsumer = name,
                fileVersion = item["etag"]?.ToString(),
                lastEdited = modified,
                lastEditedDate = CloudUtils.GetLastEditedDate(modified)
            };
        }
    }
}
